/*
 * Holds Austria's VAT rate table and payment type groupings, and checks the VAT positions of
 * documents against them. ValidateDocument passes the document's book date to
 * ValidateDocumentPosition for each position. That method looks up the VAT identification, picks
 * the table entry whose validity window encloses the date, and compares the position's percentage
 * with that entry's allowed percentages. Every failure becomes a position-level error collected in
 * one list rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public static class AustrianValidation
    {
        public const string VALIDATION_ERROR_SOURCE = "TrustedFiscalModuleAustria";


        // https://findviat.bmf.gv.at/viat-findvat/vatSearchInput.xhtml?cc=_AT_&dv=20200701
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat> {
                new Vat{VatIdentification = 1, VatPercents = new List<decimal>{20},Caption = "Regelsteuersatz 20%"},
                new Vat{VatIdentification = 2, VatPercents = new List<decimal>{10},Caption = "Ermäßigter Steuersatz 10%", ValidTo = new DateTime(2020, 7, 1)},
                new Vat{VatIdentification = 2, VatPercents = new List<decimal>{10, 5},Caption = "Ermäßigter Steuersatz 10%",ValidTo = new DateTime(2022, 1, 1), ValidFrom = new DateTime(2020, 7, 1)},
                new Vat{VatIdentification = 2, VatPercents = new List<decimal>{10},Caption = "Ermäßigter Steuersatz 10%",ValidFrom = new DateTime(2022, 1, 1)},
                new Vat{VatIdentification = 3, VatPercents = new List<decimal>{13},Caption = "Ermäßigter Steuersatz 13%"},
                new Vat{VatIdentification = 4, VatPercents = new List<decimal>{0}, Caption = "Nicht Steuerbar/Keine Steuer oder anderer Steuersatz 0%", SkipVatPercentageValidation = true},
                new Vat{VatIdentification = 5, VatPercents = new List<decimal>{19}, Caption = "Besonderer Steuersatz 19%", ValidTo = new DateTime(2020, 7, 1)},
                new Vat{VatIdentification = 5, VatPercents = new List<decimal>{19,5}, Caption = "Besonderer Steuersatz 19%" , ValidTo = new DateTime(2022, 1, 1), ValidFrom = new DateTime(2020, 7, 1)},
                new Vat{VatIdentification = 5, VatPercents = new List<decimal>{19}, Caption = "Besonderer Steuersatz 19%", ValidFrom = new DateTime(2022, 1, 1)}
                });

        /// <summary>
        /// Specific Cashpayment types defined in law.
        /// https://www.wko.at/wissen/wissensdatenbank/barzahlungsvereinbarung.pdf
        /// </summary>
        /// <returns>List with Cash Payments Definition</returns>
        public static List<PaymentType> GetCashPaymentTypes()
        {
            // Together with GetNoCashPaymentTypes this makes up the full payment type list that
            // AustrianFiscalProperties reports as supported; a new list is built on each call, so
            // callers may modify it.
            return new List<PaymentType> { PaymentType.Cash, PaymentType.CreditCard, PaymentType.Deposit, PaymentType.EcCard,
                                           PaymentType.MultiPurposeVoucher, PaymentType.PaymentProvider, PaymentType.SinglePurposeVoucher, PaymentType.Check,
                                           PaymentType.CreditNote, PaymentType.Crypto, PaymentType.CustomerCard, PaymentType.Loyalty, PaymentType.MobilePhoneApps, PaymentType.NoCash};
        }

        /// <summary>
        /// Specific NoCash payment definitions defined in law.
        /// https://www.wko.at/wissen/wissensdatenbank/barzahlungsvereinbarung.pdf
        /// </summary>
        /// <returns>List with NoCash Payments Definition</returns>
        public static List<PaymentType> GetNoCashPaymentTypes()
        {
            return new List<PaymentType> { PaymentType.None, PaymentType.BankAccount };
        }

        /// <summary>
        /// An empty result means every VAT position passed; positions of other types add nothing.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var errorList = new List<DocumentValidationError>();

            foreach (var position in document.Positions)
                ValidateDocumentPosition(errorList, document.BookDate, position);

            return errorList;
        }

        /// <summary>
        /// Appends errors to the caller's list instead of returning them, so errors from all
        /// positions of a document accumulate in one list.
        /// </summary>
        public static void ValidateDocumentPosition(List<DocumentValidationError> errorList, DateTimeOffset bookDate, DocumentPositionBase position)
        {
            if (position is DocumentPositionVatPosition)
            {
                var vatPosition = (DocumentPositionVatPosition)position;

                // First check: the identification exists in any period; an unknown one such as 7
                // gets the "not supported" error below without any date check.
                if (SupportedVatDefinitions.Any(a => a.VatIdentification == vatPosition.VatIdentification))
                {
                    // Second check: some entry for the identification is valid at the book date,
                    // with both bounds compared strictly. For example, identification 2 booked
                    // between its two switch-over dates matches only its middle entry, because the
                    // earlier entry fails ValidTo and the later one fails ValidFrom.
                    if (SupportedVatDefinitions.Any(a => a.VatIdentification == vatPosition.VatIdentification && a.ValidFrom < bookDate && a.ValidTo > bookDate))
                    {
                        // Single needs exactly one entry of this identification to enclose the
                        // date, so entries added to the table must not overlap in time, or this
                        // throws InvalidOperationException.
                        var vat = SupportedVatDefinitions.Single(s => s.VatIdentification == vatPosition.VatIdentification && (s.ValidFrom < bookDate && s.ValidTo > bookDate));

                        if (vat != null)
                        {
                            // Entries flagged to skip the check, such as identification 4, accept
                            // any percentage on the position.
                            if (!vat.SkipVatPercentageValidation)
                            {
                                // The percentage must equal one of the allowed values; with the
                                // middle entry of identification 2, 10 and 5 pass, while 13 fails
                                // and the message lists "10,5".
                                if (!vat.VatPercents.Contains(vatPosition.VatPercent))
                                    errorList.Add(_GetPositionError(string.Format("Vatidentification with number {0} has incorrect percentage of {1}. Correct percentage is one of ({2}).", vatPosition.VatIdentification, vatPosition.VatPercent, string.Join(",",vat.VatPercents)), position.PositionNumber));
                            }
                        }
                        else
                        {
                            errorList.Add(_GetPositionError(string.Format("Vat identification '{0}' is not supported on position with number {1}.", vatPosition.VatIdentification, vatPosition.PositionNumber), position.PositionNumber));
                        }
                    }
                    else
                    {
                        // Reached when the identification exists in the table but none of its
                        // entries covers the book date.
                        errorList.Add(_GetPositionError(string.Format("Vat identification '{0}' was only supported in specific time frame. Please get supportedVatDefinitions collection for more information.", vatPosition.VatIdentification), position.PositionNumber));
                    }
                }
                else
                {
                    errorList.Add(_GetPositionError(string.Format("Vat identification '{0}' is not supported on position with number {1}.", vatPosition.VatIdentification, vatPosition.PositionNumber), position.PositionNumber));
                }
            }
        }

        private static DocumentValidationError _GetPositionError(string errorText, int positionNumber)
        {
            // Every error is Error level at position level, with the position number as its
            // context text.
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, errorText, $"PositionNumber: {positionNumber}");
        }
    }
}
