/*
 * Validates a reference to one position of another document. The document key it checks grows with
 * the reference type, and the position number must always be set.
 */
using System.Collections.Generic;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Implementation.Romania;

namespace NorleZo.Fiscalisation.Model.Document
{
    using System;
    using System.ComponentModel.Design;

    using Newtonsoft.Json;

    [Serializable()]
    public class DocumentPositionReference : DocumentReference
    {
        protected override DocumentLevel DocumentLevel => DocumentLevel.Position;

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();
            string validationErrorTemplate = "Either document guid or the complete document key ({0}) must be set.";
            var key = "StoreNumber, TerminalNumber, DocumentType";
            
            // Only a typed reference also needs a DocumentNumber or FiscalDocumentNumber. An
            // Undefined one is checked only against store, terminal and document type. Both base
            // helpers add nothing when DocumentGuid is set.
            if (this.ReferenceType != ReferenceType.Undefined)
            {
                key += ", DocumentNumber/FiscalDocumentNumber";
                result.AddRange(base.ValidateDocumentNumberAndFiscalDocumentNumber(string.Format(validationErrorTemplate, key)));
            }

            result.AddRange(base.ValidateFirstPartOfDocumentKey(string.Format(validationErrorTemplate, key)));

            // PositionNumber starts at -1, so it must be set explicitly to 0 or more. This check
            // runs even when DocumentGuid is set.
            if (this.PositionNumber < 0)
            {
                result.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "PositionNumber of position reference must be greater or equal than 0."));
            }

            return result;
        }

        public int PositionNumber { get; set; } = -1;
    }
}
