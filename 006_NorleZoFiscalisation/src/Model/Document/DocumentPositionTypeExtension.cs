/*
 * Adds an In test on position types. It returns true when the value is among the arguments, so
 * Text.In(Text, Total) is true; with no arguments it returns false.
 */
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Model.Document
{
    public static class DocumentPositionTypeExtension
    {
        /// <summary>
        /// Checks if documenttype is in params.
        /// </summary>
        public static bool In(this DocumentPositionType documentType, params DocumentPositionType[] parameters)
        {
            if (parameters.Contains(documentType))
            {
                return true;
            }

            return false;
        }
    }
}
