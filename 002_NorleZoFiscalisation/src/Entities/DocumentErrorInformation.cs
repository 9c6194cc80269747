/*
 * Pairs a Document with the error messages found for it. ErrorList starts as an empty list, so it
 * is only null if a caller sets it that way.
 */
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Entities
{
    public class DocumentErrorInformation
    {
        public DocumentErrorInformation()
        {
        }

        public DocumentErrorInformation(Document document, params string[] errorList)
        {
            this.Document = document;

            if (errorList != null && errorList.Length > 0)
            {
                // The strings are copied into the default list, so later changes to the caller's
                // array do not affect ErrorList.
                ErrorList.AddRange(errorList);
            }
        }

        public DocumentErrorInformation(Document document, List<string> errorList = null)
        {
            this.Document = document;

            if (errorList is not null)
            {
                // The caller's list is used as it is, so later changes made through either
                // reference show up in both.
                this.ErrorList = errorList;
            }
        }

        public List<string> ErrorList { get; set; } = new List<string>();

        public Document Document { get; set; }
    }
}
