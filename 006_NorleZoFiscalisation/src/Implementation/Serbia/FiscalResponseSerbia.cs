/*
 * Builds the country-agnostic FiscalResponse for Serbia and exposes the Serbia-only values it
 * stores as extension methods on FiscalResponse. The factory packs six Serbia values into the
 * additional-field dictionary under the names of the matching extension methods. It validates that
 * dictionary with CheckCountryAdditionalFields and then hands it to FiscalResponse together with
 * the QR code. The check uses reflection, so adding a public static reader without a matching
 * dictionary entry makes every factory call throw. Each reader casts its entry back to String.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Configuration;


namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    public static class FiscalResponseSerbia
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object?> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }
            
            // Only methods declared here are returned; the six extension readers are the ones that
            // pass the filter, and their names are the required keys.
            foreach (var member in typeof(FiscalResponseSerbia).GetMethods())
            {
                if (member.IsStatic && member.IsPublic && member.Name != nameof(CheckCountryAdditionalFields) && member.Name != nameof(GetFiscalResponseSerbia))
                {
                    // Only the presence of a key is checked, so a null value under a required key
                    // still passes.
                    if (!additionalFields.ContainsKey(member.Name))
                    {
                        throw new MissingMemberException($"Field '{member.Name}' does not exist.");
                    }
                }
            }
        }

        public static FiscalResponse GetFiscalResponseSerbia(
            Int32 fiscalisationDocumentNumber,
            String fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            Int64 fiscalDocumentStartTime,
            String signature,
            String cashRegisterId,
            String printMessage,
            String errorDescription,
            //Serbia-specific parameters
            String invoiceNr,
            String qrCode,
            String invoiceCounter,
            String invoiceCounterExtension,
            String verificationUrl,
            String sdcDateTime)
        {
            // Keys come from nameof the readers, so renaming a reader renames its key as well;
            // "QrCode" is written as a literal but still equals the reader's name.
            Dictionary<string, object?> additionalFields = new Dictionary<string, object?>
            {
                { nameof(InvoiceNr), invoiceNr },
                { "QrCode", qrCode },
                { nameof(InvoiceCounter), invoiceCounter},
                { nameof(InvoiceCounterExtension), invoiceCounterExtension},
                { nameof(VerificationUrl), verificationUrl},
                { nameof(SdcDateTime), sdcDateTime}
            };

            // Runs before FiscalResponse is built, so a missing key surfaces here as
            // MissingMemberException rather than later, when a reader looks the key up.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object?>(additionalFields));

            // qrCode goes in twice: once in the dictionary for the obsolete reader and once as the
            // agnostic QR code argument.
            return new FiscalResponse(
                FiscalCountry.Serbia,
                fiscalisationDocumentNumber,
                fiscalDocumentNumber,
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                null,
                additionalFields,
                null,
                errorDescription,
                null,
                qrCode,
                null);
        }

        /// <summary>
        /// Returns the stored value cast to String; the ! only silences the nullable warning, so a
        /// null entry comes back as null at run time.
        /// </summary>
        public static String InvoiceNr(this FiscalResponse fiscalResponse)
        {
            return (String)fiscalResponse.AdditionalFields[nameof(InvoiceNr)]!;
        }

        /// <summary>
        /// This reader is still public and static, so CheckCountryAdditionalFields keeps requiring
        /// a QrCode key.
        /// </summary>
        [System.Obsolete($"Use {nameof(FiscalResponse.QrCode)} property of agnostic fiscal response instead.")]
        public static String QrCode(this FiscalResponse fiscalResponse)
        {
            return (String)fiscalResponse.AdditionalFields[nameof(QrCode)]!;
        }

        public static String InvoiceCounter(this FiscalResponse fiscalResponse)
        {
            return (String)fiscalResponse.AdditionalFields[nameof(InvoiceCounter)]!;
        }

        public static String InvoiceCounterExtension(this FiscalResponse fiscalResponse)
        {
            return (String)fiscalResponse.AdditionalFields[nameof(InvoiceCounterExtension)]!;
        }

        public static String VerificationUrl(this FiscalResponse fiscalResponse)
        {
            return (String)fiscalResponse.AdditionalFields[nameof(VerificationUrl)]!;
        }

        /// <summary>
        /// Returns the date and time exactly as the string passed to the factory; no parsing
        /// happens here.
        /// </summary>
        public static String SdcDateTime(this FiscalResponse fiscalResponse)
        {
            return (String)fiscalResponse.AdditionalFields[nameof(SdcDateTime)]!;
        }
    }
}
