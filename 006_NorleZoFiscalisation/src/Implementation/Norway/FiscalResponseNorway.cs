using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Norway
{
    /// <summary>
    /// Extension for 'AdditionalFields' so that 'FiscalResponse' can be used in code more easily.
    /// </summary>
    public static class FiscalResponseNorway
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
            foreach (MethodInfo method in typeof(FiscalResponseNorway).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                // These two are skipped by name because they are helpers, not field accessors.
                // Renaming either one, or adding another public static helper, makes the check
                // demand a field with that name.
                if (method.Name == "CheckCountryAdditionalFields" || method.Name == "GetFiscalResponseNorway")
                    continue;

                // Every other public static method of this class must appear as a key with exactly
                // its method name. The lookup is case-sensitive under the default comparer, and
                // the first missing name throws.
                if (!additionalFields.ContainsKey(method.Name))
                    throw new MissingMemberException("Field '" + method.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Generates a fiscal response for Norway.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">Fiscal document number.</param>
        /// <param name="taxPositions">Tax positions of the fiscal document.</param>
        /// <param name="fiscalDocumentStartTime">The time of the fiscal document.</param>
        /// <param name="signature">A fingerprint of the fiscal document that ensures its integrity.</param>
        /// <param name="cashRegisterId">Customer's designated cash register ID.</param>
        /// <param name="printMessage">A message to be printed out to the customer describing the fiscal transaction.</param>
        /// <param name="errorDescription">A human readable description of an error.</param>
        public static FiscalResponse GetFiscalResponseNorway(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage = "", string errorDescription = null, string? qrCode = null)
        {
            // The QR code goes in as the signature image, and the trailing arguments are named so
            // they land in the right parameters. The number is sent both as a number and as text,
            // for example 42 and "42".
            return new FiscalResponse(
                Configuration.FiscalCountry.Norway,
                fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                new Dictionary<string, string>(),
                new Dictionary<string, object?>(),
                errorDescription: errorDescription,
                signatureImage: qrCode);
        }
    }
}
