/*
 * Checks a document against Croatian fiscalisation rules and builds the tax summary rows for it.
 * ValidateDocument collects every problem into one list instead of stopping at the first. It
 * checks the fiscal client and, for document types the country marks as fiscal, the header, the
 * business partner's OIB and the additional-tax settings on each position. GetAllVatPositions
 * flattens a document into the positions that carry VAT, and the three tax builders take a list of
 * that type. Those builders group it into CroatiaTaxPosition rows labelled PDV, PP or PO. The two
 * additional-tax builders share one grouping helper.
 */
using System.Collections.ObjectModel;
using NorleZo.Common.Validation;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    public static class CroatiaValidation
    {
        /// <summary>
        /// Holds four fixed rates keyed by VatIdentification, from 25% down to 0%. The read-only
        /// wrapper stops callers from adding or removing entries, though the Vat objects inside can
        /// still be changed.
        /// </summary>
        public static readonly ReadOnlyCollection<Model.Vat> SupportedVatDefinitions = new(new List<Model.Vat>()
        {
            new()
            {
                VatIdentification = 1,
                VatPercent = 25,
                Caption = "Standard 25%",
                Caption_EN = "25% Standard"
            },
            new()
            {
                VatIdentification = 2,
                VatPercent = 13,
                Caption = "Reduced 13%",
                Caption_EN = "13% Reduced"
            },
            new()
            {
                VatIdentification = 3,
                VatPercent = 5,
                Caption = "Reduced 5%",
                Caption_EN = "5% Reduced"
            },
            new()
            {
                VatIdentification = 5,
                VatPercent = 0,
                Caption = "Zero 0%",
                Caption_EN = "0% Zero"
            }
        });

        /// <summary>
        /// Returns every error found, each tagged with its level and the part of the document it
        /// concerns. An empty list means the document passed.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var returnList = new List<DocumentValidationError>();

            // The fiscal client is checked for every document type, before the fiscal-type filter
            // below.
            ValidateFiscalClient(document.FiscalClient, returnList);

            var countryProperties = FiscalCountryPropertiesBase<CroatianFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Croatia);

            // All the remaining checks run only when the document type is one of the country's
            // fiscal document types. Any other type gets only the fiscal client errors.
            if (document.DocumentType.In(countryProperties.FiscalDocumentTypes.ToArray()))
            {
                if (document.DocumentGuid == Guid.Empty)
                    returnList.Add(GetHeaderError("Document DocumentGuid must be set to a valid value."));

                if (string.IsNullOrWhiteSpace(document.DocumentNumber))
                    returnList.Add(GetHeaderError("Document 'DocumentNumber' must not be empty."));
                else if (!Regex.IsMatch(document.DocumentNumber, "^\\d{1,20}$"))
                    returnList.Add(GetHeaderError("Document 'DocumentNumber' must be 1 to 20 characters long and may only exist of numbers and characters."));

                // The chain below reports only the first of three failures: a missing number, a
                // non-numeric number or a bad OIB checksum.
                if (document.Partner?.IsBusiness == true)
                {
                    if (string.IsNullOrWhiteSpace(document.Partner?.TaxNumber))
                        returnList.Add(GetHeaderError("If Partner.IsBusiness you have to send Partner.TaxNumber."));

                    else if (!IsNumeric(document.Partner?.TaxNumber))
                        returnList.Add(GetHeaderError("Document.Partner.TaxNumber is not number"));

                    else if (!ValidateOibChecksum(document.Partner?.TaxNumber))
                        returnList.Add(GetHeaderError("Document.Partner.TaxNumber has not valid Oib CRC"));

                    if (!string.IsNullOrEmpty(document.Partner?.TaxNumber) && !Regex.IsMatch(document.Partner.TaxNumber, "^[0-9]*$"))
                        returnList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Partner.TaxNumber may only contain numbers."));

                    // All() is true for an empty sequence, so a business partner with no payments
                    // also gets this error, as well as one paid only by bank account.
                    if (document.Payments.All(a => a.PaymentType == PaymentType.BankAccount))
                        returnList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "B2B invoices not supported at the moment (Partner.IsBusiness=true && Partner.TaxNumber is set)."));
                }

                // Only VAT positions with an AdditionalTax object are visited. Other positions are
                // ignored here even if they hold additional-tax data in some other form.
                var additionalTaxPositions = document.Positions
                                                    .Where(w => w is DocumentPositionVatPosition)
                                                    .Cast<DocumentPositionVatPosition>()
                                                    .Where(w => w.AdditionalTax != null);
                foreach (var additionalTaxPosition in additionalTaxPositions)
                {
                    if (additionalTaxPosition.AdditionalTax != null)
                    {
                        if (!additionalTaxPosition.AdditionalTax.TaxPercent.HasValue)
                        {
                            returnList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                                "If additional tax is set to must set also the tax percent within.",
                                additionalTaxPosition.PositionNumber.ToString()));
                        }

                        if (!additionalTaxPosition.AdditionalTax.AdditionalTaxType.HasValue)
                        {
                            returnList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                                "If additional tax is set to must set also the additional tax type within.",
                                additionalTaxPosition.PositionNumber.ToString()));
                        }
                        else if (additionalTaxPosition.AdditionalTax.AdditionalTaxType.Value.In(AdditionalTaxType.LuxuryGoods,
                                     AdditionalTaxType.Other)
                                 && string.IsNullOrEmpty(additionalTaxPosition.AdditionalTax.AdditionalTaxTypeIdentification))
                        {
                            returnList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                                "If additional tax type is set to LuxuryGoods or Other you must set also the AdditionalTaxTypeIdentification.",
                                additionalTaxPosition.PositionNumber.ToString()));
                        }
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// The check is split out as internal so it can be used apart from document validation. It
        /// returns plain ValidationErrors, and ValidateFiscalClient rewraps them at header level.
        /// </summary>
        internal static List<ValidationError> ValidateFiscalClientTaxNumber(FiscalClient fiscalClient)
        {
            var errorList = new List<ValidationError>();
            if (!string.IsNullOrWhiteSpace(fiscalClient.CompanyTaxNumber) && !IsNumeric(fiscalClient.CompanyTaxNumber))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CompanyTaxNumber is not number"));
            }
            else if (!ValidateOibChecksum(fiscalClient.CompanyTaxNumber))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error,
                    $"FiscalClient.CompanyTaxNumber has not valid Oib CRC"));
            }

            return errorList;
        }

        private static void ValidateFiscalClient(FiscalClient fiscalClient, List<DocumentValidationError> errorList)
        {
            if (fiscalClient == null)
            {
                errorList.Add(GetHeaderError("FiscalClient must be set."));
                // Returning here avoids reading CompanyTaxNumber from a null client.
                return;
            }

            errorList.AddRange(ValidateFiscalClientTaxNumber(fiscalClient)
                .Select(x => new DocumentValidationError(x.ErrorLevel, DocumentLevel.Header, x.ErrorText, x.ErrorSource)));
        }

        private static bool IsNumeric(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Leading and trailing whitespace is ignored. char.IsNumber accepts any Unicode
            // numeric character, not only 0 to 9.
            return value.Trim().All(c => char.IsNumber(c));
        }

        /// <summary>
        /// Needs exactly 11 characters: 10 data digits and a check digit. The running value starts
        /// at 10. For each digit it becomes (value + digit) mod 10, with 0 replaced by 10, and is
        /// then doubled mod 11. For example, digits 1 then 2 give 10→1→2, then 2→4→8. The expected
        /// check digit is 11 minus the final value, with 10 mapped to 0.
        /// </summary>
        private static bool ValidateOibChecksum(string taxNumber)
        {
            if (string.IsNullOrWhiteSpace(taxNumber))
            {
                return false;
            }

            if (taxNumber.Length != 11)
            {
                return false;
            }

            var numbers = taxNumber.Substring(0, 10);
            // The check digit is taken as its distance from the character '0'. A non-digit
            // character gives a value that cannot match a result from 0 to 9.
            var checkSum = taxNumber[10] - '0';

            int digitResult = 10;

            foreach (var number in numbers)
            {
                int digit = number - '0';
                digitResult = (digitResult + digit) % 10;
                if (digitResult == 0)
                {
                    digitResult = 10;
                }

                // Doubling a value from 1 to 10 mod 11 keeps it between 1 and 10. This means 11 -
                // digitResult below always lands between 1 and 10.
                digitResult = (digitResult * 2) % 11;
            }

            int result = 11 - digitResult;
            if (result >= 10)
            {
                result = 0;
            }

            return (checkSum == result);
        }

        private static DocumentValidationError GetHeaderError(string text)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, text);
        }

        /// <summary>
        /// Deleted positions are never included. The result holds plain VAT positions first, then
        /// items whose own VAT counts, then live sub-items of items that use sub-item VAT
        /// calculation. An item with sub-items contributes either itself or its sub-items, never
        /// both.
        /// </summary>
        public static List<DocumentPositionVatPosition> GetAllVatPositions(Document document)
        {
            var retVal = new List<DocumentPositionVatPosition>();

            retVal.AddRange(document.Positions
                .Where(p => p.DeletedPosition == false && p is not DocumentPositionItem && p is DocumentPositionVatPosition)
                .Cast<DocumentPositionVatPosition>());

            retVal.AddRange(document.Positions
                .Where(p => p.DeletedPosition == false && p is DocumentPositionItem)
                .Cast<DocumentPositionItem>()
                .Where(dpi => dpi.SubItems == null || dpi.SubItems.Count == 0 ||
                              !dpi.UseSubItemVatCalculation)
                .Cast<DocumentPositionVatPosition>());

            retVal.AddRange(document.Positions
                .Where(p => p.DeletedPosition == false && p is DocumentPositionItem)
                .Cast<DocumentPositionItem>()
                .Where(dpi => dpi.SubItems != null && dpi.SubItems.Count > 0 &&
                              dpi.UseSubItemVatCalculation)
                .SelectMany(dpi => dpi.SubItems.Where(si => si != null && si.DeletedPosition == false)));

            return retVal;
        }

        public static List<CroatiaTaxPosition> GetVATTaxes(List<DocumentPositionVatPosition> positions)
        {
            // Positions are grouped by VAT rate. Each sum is rounded to two decimals once per
            // group, not per position. Net backs both taxes out of the gross: gross 130 at 25% VAT
            // with 5% additional tax gives 130 / 1.30 = 100.
            List<CroatiaTaxPosition> result = positions
                .GroupBy(s => s.VatPercent)
                .Select(g => new CroatiaTaxPosition
                {
                    VatPercent = g.Key,
                    NetAmount =
                        Math.Round(g.Sum(s => s.GrossValue / (1 + (s.VatPercent + (s.AdditionalTax?.TaxPercent ?? 0)) / 100)), 2),
                    VatAmount =
                        Math.Round(g.Sum(s => (s.AdditionalTax?.TaxPercent ?? 0) == 0 ? s.GrossValue - s.NetValue : (((s.GrossValue / (1 + (s.VatPercent + (s.AdditionalTax?.TaxPercent ?? 0)) / 100)) * s.VatPercent) / 100)), 2),
                    GrossAmount = Math.Round(g.Sum(p => p.GrossValue), 2),
                    VatIdentification = g.First().VatIdentification,
                    VatLabel = "PDV"
                })
                .ToList();

            return result;
        }

        /// <summary>
        /// Each row covers one additional-tax percentage, stored in the VatPercent field. The query
        /// is deferred, so it runs again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<CroatiaTaxPosition> GetAdditionalTaxes(
            List<DocumentPositionVatPosition> positions)
        {
            var result = _GetAdditionalTaxesFromPositions(positions, AdditionalTaxType.Alcohol,
                AdditionalTaxType.Tobacco,
                AdditionalTaxType.Gasoline,
                AdditionalTaxType.EnergySources,
                AdditionalTaxType.Electricity)
                .Select(w => new CroatiaTaxPosition
                {
                    VatPercent = w.Key,
                    NetAmount =
                        Math.Round(w.Sum(s => s.GrossValue / (1 + (s.VatPercent + (s.AdditionalTax?.TaxPercent ?? 0)) / 100)), 2),
                    VatAmount =
                        Math.Round(w.Sum(s => s.AdditionalTax?.TaxPercent == 0 ? s.AdditionalTax?.TaxValue ?? 0 : (s.GrossValue / (1 + (s.VatPercent + (s.AdditionalTax?.TaxPercent ?? 0)) / 100) * ((s.AdditionalTax?.TaxPercent ?? 0) / 100))), 2),
                    GrossAmount = Math.Round(w.Sum(p => p.GrossValue), 2),
                    AdditionalTaxTypeIdentification = w.Min(m => m.AdditionalTax?.AdditionalTaxTypeIdentification),
                    VatLabel = "PP"
                });

            return result;
        }

        /// <summary>
        /// Works like GetAdditionalTaxes for LuxuryGoods and Other, except that the tax is always
        /// net times percent. A group at 0% therefore yields a zero amount rather than any
        /// TaxValue.
        /// </summary>
        public static IEnumerable<CroatiaTaxPosition> GetOtherAdditionalTaxes(
            List<DocumentPositionVatPosition> positions)
        {
            var result = _GetAdditionalTaxesFromPositions(positions,
                    AdditionalTaxType.LuxuryGoods,
                    AdditionalTaxType.Other)
                .Select(w => new CroatiaTaxPosition
                {
                    VatPercent = w.Key,
                    NetAmount = Math.Round(w.Sum(s => s.GrossValue / (1 + (s.VatPercent + (s.AdditionalTax?.TaxPercent ?? 0)) / 100)), 2),
                    VatAmount = Math.Round(w.Sum(s => s.GrossValue / (1 + (s.VatPercent + (s.AdditionalTax?.TaxPercent ?? 0)) / 100) * ((s.AdditionalTax?.TaxPercent ?? 0) / 100)), 2),
                    GrossAmount = Math.Round(w.Sum(p => p.GrossValue), 2),
                    AdditionalTaxTypeIdentification = w.Min(m => m.AdditionalTax?.AdditionalTaxTypeIdentification),
                    VatLabel = "PO"
                });

            return result;
        }

        private static IEnumerable<IGrouping<decimal, DocumentPositionVatPosition>> _GetAdditionalTaxesFromPositions(
            List<DocumentPositionVatPosition> positions,
            params AdditionalTaxType[] types)
        {
            // Positions without an additional tax or type are dropped. A missing percentage groups
            // with 0.
            return positions.Where(w => w.AdditionalTax?.AdditionalTaxType?.In(types) ?? false)
                .GroupBy(g => g.AdditionalTax?.TaxPercent ?? 0);
        }
    }
}
