/*
 * Builds Croatian fiscal responses and reads and checks their country-specific additional fields.
 * GetFiscalResponseCroatia stores values in AdditionalFields under the names of this class's
 * accessor methods, and ProtectiveMark reads them back. CheckCountryAdditionalFields uses
 * reflection to confirm that a dictionary holds a key for each such accessor.
 */
namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Model.Document;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public static class FiscalResponseCroatia
    {
        /// <summary>
        /// Every public static method of this class other than these two is treated as a field
        /// accessor whose name must be a key; at present that means 'ProtectiveMark'. Adding a new
        /// accessor therefore requires the builder to add a matching key, or this check throws
        /// MissingMemberException. A null dictionary throws ArgumentNullException.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null) throw new ArgumentNullException("additionalFields");

            var type = typeof(FiscalResponseCroatia);
            var methods = type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            foreach (var propertyInfo in methods)
            {
                if (propertyInfo.Name == nameof(CheckCountryAdditionalFields))
                {
                    continue;
                }
                if (propertyInfo.Name == nameof(GetFiscalResponseCroatia))
                {
                    continue;
                }
                if (additionalFields.ContainsKey(propertyInfo.Name) == false) throw new System.MissingMemberException($"Field '{propertyInfo.Name}' does not exist.");
            }
        }

        /// <summary>
        /// The document number is passed both as an int and as its string, e.g. 42 and "42". The
        /// only additional field is the protective mark, keyed by nameof so it matches the
        /// accessor's name.
        /// </summary>
        public static FiscalResponse GetFiscalResponseCroatia(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string protectiveMark)
        {
            var additionalFields = new Dictionary<string, Object>();
            additionalFields.Add(nameof(ProtectiveMark), protectiveMark);

            return new FiscalResponse(FiscalCountry.Croatia, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, additionalFields, null, errorDescription, null);
        }

        /// <summary>
        /// Returns the value stored under 'ProtectiveMark', cast to string.
        /// </summary>
        public static string ProtectiveMark(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(ProtectiveMark)];
    }
}
