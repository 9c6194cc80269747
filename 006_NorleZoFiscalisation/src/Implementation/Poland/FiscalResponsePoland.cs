using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    /// <summary>
    /// Extension for 'AdditionalFields' so that 'FiscalResponse' can be used in code more easily.
    /// </summary>
    public static class FiscalResponsePoland
    {
        /// <summary>
        /// Checks if the fields are available in the 'AdditionalFields' section.
        /// </summary>
        /// <param name="additionalFields">The field section with country specific fields.</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object?>? additionalFields)
        {
            // A null dictionary is rejected outright. An empty one fails only if this class has a
            // public static method other than the two skipped below.
            if (additionalFields is null)
                throw new ArgumentNullException(nameof(additionalFields));

            // go through public methods with return type string
            foreach (MethodInfo method in typeof(FiscalResponsePoland).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                // These two are skipped by name because they are helpers, not field accessors.
                // Renaming either one, or adding another public static helper, makes the check
                // demand a field with that name.
                if (method.Name == "CheckCountryAdditionalFields" || method.Name == "GetFiscalResponsePoland")
                    continue;

                // Every other public static method of this class must appear as a key with exactly
                // its method name. The lookup is case-sensitive under the default comparer, and
                // the first missing name throws.
                if (!additionalFields.ContainsKey(method.Name))
                    throw new MissingMemberException("Field '" + method.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Generates a fiscal response for Poland.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">Fiscal document number.</param>
        /// <param name="taxPositions">Tax positions of the fiscal document.</param>
        /// <param name="fiscalDocumentStartTime">The time of the fiscal document.</param>
        /// <param name="signature">A fingerprint of the fiscal document that ensures its integrity.</param>
        /// <param name="cashRegisterId">Customer's designated cash register ID.</param>
        /// <param name="printMessage">A message to be printed out to the customer describing the fiscal transaction.</param>
        /// <param name="errorDescription">A human readable description of an error.</param>
        public static FiscalResponse GetFiscalResponsePoland(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string usermessage = "")
        {
            // The document number is passed twice, once as a number and once as its string form;
            // for example 42 and "42". Both dictionaries start empty, so the field check above
            // only passes later if something fills the additional fields.
            return new FiscalResponse(
                Configuration.FiscalCountry.Poland,
                fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                new Dictionary<string, string>(),
                new Dictionary<string, object?>(),
                usermessage,
                errorDescription
            );
        }
    }
}
