/*
 * Checks French fiscal data. The checks cover RNA and SIRET number formats, the fixed table of
 * allowed VAT rates, and document-level rules. ValidateDocument runs a different set of checks for
 * each document type and collects the problems into a list. Every entry it adds is a Warning, so
 * the result reports problems and does not block anything. Partner address checks go through a
 * shared helper that the Invoice and Normal branches both call.
 */
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;  // DO NOT DELETE!
using System.Linq;
using System.Text.RegularExpressions;
using NorleZo.Common;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Implementation.France
{
   public class FranceValidation
   {
      /// <summary>
      /// Message that matches the pattern checked by IsValidRnaNumber.
      /// </summary>
      public const string RnaNumberFormatError = "RNA number must be 'W' followed by a 9 digit number.";
      /// <summary>
      /// Message that matches the 14-digit pattern checked by IsValidSiretNumber.
      /// </summary>
      public const string AssociationSiretFormatError = "Store parameter for siret must be the complete 14 digit SIRET for french association (Law of 1901).";

      /// <summary>
      /// The identifiers are grouped by region: 1–5 are standard rates, 10–15 are Corsica and 20–25
      /// are overseas departments. The same percentage appears under several identifiers, for
      /// example 20 under both 1 and 10, so a lookup has to use VatIdentification, not VatPercent.
      /// </summary>
      public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>
         (new List<Vat>
            {
               new Vat { VatIdentification = 1, VatPercent = 20, Caption = "Taux normal de TVA 20%", Caption_EN = "20% Standard"},
               new Vat { VatIdentification = 2, VatPercent = 10, Caption = "Taux intermédiaire de TVA 10%", Caption_EN = "10% Reduced"},
               new Vat { VatIdentification = 3, VatPercent = 5.5M, Caption = "Taux réduit de TVA 5.5%", Caption_EN = "5.5% Reduced"},
               new Vat { VatIdentification = 4, VatPercent = 2.1M, Caption = "Taux particulier de TVA 2.1%", Caption_EN = "2.1% Reduced"},
               new Vat { VatIdentification = 5, VatPercent = 0M, Caption = "Taux zéro 0%", Caption_EN = "0% Zero"},

               new Vat { VatIdentification = 10, VatPercent = 20, Caption = "Taux normal de TVA (Corse) 20%", Caption_EN = "20% Standard (Corsica)"},
               new Vat { VatIdentification = 11, VatPercent = 10, Caption = "Taux réduit de TVA (Corse) 10%", Caption_EN = "10% Reduced (Corsica)"},
               new Vat { VatIdentification = 12, VatPercent = 5.5M, Caption = "Taux réduit de TVA (Corse) 5.5%", Caption_EN = "5.5% Reduced (Corsica)"},
               new Vat { VatIdentification = 13, VatPercent = 2.1M, Caption = "Taux particulier de TVA (Corse) 2.1%", Caption_EN = "2.1% Reduced (Corsica)"},
               new Vat { VatIdentification = 14, VatPercent = 0.9M, Caption = "Taux particulier de TVA (Corse) 0%", Caption_EN = "0.9% Reduced (Corsica)"},
               new Vat { VatIdentification = 15, VatPercent = 0M, Caption = "Taux zéro (Corse) 0%", Caption_EN = "0% Zero (Corsica)"},

               new Vat { VatIdentification = 20, VatPercent = 8.5M, Caption = "Taux normal de TVA (DOM) 8.5%", Caption_EN = "8.5% Standard (Overseas department)"},
               new Vat { VatIdentification = 21, VatPercent = 5.5M, Caption = "Taux réduit de TVA (DOM) 5.5%", Caption_EN = "5.5% Reduced (Overseas departement)"},
               new Vat { VatIdentification = 22, VatPercent = 2.1M, Caption = "Taux réduit de TVA (DOM) 2.1%", Caption_EN = "2.1% Reduced (Overseas departement)"},
               new Vat { VatIdentification = 23, VatPercent = 1.75M, Caption = "Taux particulier de TVA (DOM) 1.75%", Caption_EN = "1.75% Reduced (Overseas departement)"},
               new Vat { VatIdentification = 24, VatPercent = 1.05M, Caption = "Taux particulier de TVA (DOM) 1.05%", Caption_EN = "1.05% Reduced (Overseas departement)"},
               new Vat { VatIdentification = 25, VatPercent = 0M, Caption = "Taux zéro (DOM) 0%", Caption_EN = "0% Zero (Overseas departement)"}
            });

      /// <summary>
      /// The anchored pattern needs an upper-case W and exactly nine ASCII digits. "W123456789"
      /// passes, while "w123456789", "W12345678" and the same value with trailing spaces fail. Null
      /// returns false instead of throwing.
      /// </summary>
      public static bool IsValidRnaNumber(string value)
      {
         if (value == null) return false;
         return Regex.IsMatch(value, @"^W[0-9]{9}$");
      }

      /// <summary>
      /// Only the shape is checked: exactly 14 ASCII digits with nothing before or after.
      /// "12345678901234" passes, and the same digits with spaces between groups fail. No check
      /// digit is computed.
      /// </summary>
      public static bool IsValidSiretNumber(string value)
      {
         if (value == null) return false;
         return Regex.IsMatch(value, @"^[0-9]{14}$");
      }



      
      /// <summary>
      /// Requires a non-null document, and for any type other than AuditLog a non-null Positions
      /// collection, because both are dereferenced without checks. The method returns an empty list
      /// when nothing is wrong.
      /// </summary>
      public static List<DocumentValidationError> ValidateDocument(Document document)
      {
         
         var errorList = new List<DocumentValidationError>();

         if (document.DocumentType == DocumentType.Invoice)
         {
            // A warning is raised only when both dates are missing. A document with only
            // ServicePeriodStart or only ServicePeriodEnd set passes this check.
            if (!document.ServicePeriodStart.HasValue)
            {
               if (!document.ServicePeriodEnd.HasValue)
               {
                  errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Fields ServicePeriodStart and ServicePeriodEnd must be set if document type is invoice.", string.Empty));
               }
            }
            // The penalty rate is checked only when PaymentTerms exists, so a missing PaymentTerms
            // gives one warning, not two.
            if (document.PaymentTerms == null)
            {
               errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Field PaymentTerms must be set if document type is invoice.", string.Empty));
            }
            else
            {
               if (!document.PaymentTerms.LatePaymentPenaltyRate.HasValue)
               {
                  errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Field LatePaymentPenaltyRate must be set if document type is invoice.", string.Empty));
               }
            }
            if (document.Partner == null)
            {
               errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information.", string.Empty));
            }
            else
            {
               // The helper can add up to six field warnings. The IsBusiness warning below is
               // added on top of these, so one partner can produce seven entries.
               _CheckInvoicePartnerFields(errorList, document);
               if (document.Partner.IsBusiness == null)
               {
                  errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Field Is Business for Partner must be set if partner is set.", string.Empty));
               }
            }
         }

         // For Normal documents a missing partner is allowed. Address fields are checked only when
         // the Xor extension from NorleZo.Common returns true for the caption-empty flag compared
         // with the five address-empty flags.
         if (document.DocumentType == DocumentType.Normal)
         {
            if (document.Partner != null)
            {
               if (string.IsNullOrEmpty(document.Partner.Caption).Xor(string.IsNullOrEmpty(document.Partner.Street), string.IsNullOrEmpty(document.Partner.StreetNumber), string.IsNullOrEmpty(document.Partner.PostalCode), string.IsNullOrEmpty(document.Partner.City), string.IsNullOrEmpty(document.Partner.CountryCode)))
               {
                  _CheckInvoicePartnerFields(errorList, document);
               }
            }
         }

         // on a ticket cash difference booking, must insert reason for cash difference
         if (document.DocumentType != DocumentType.AuditLog)
         {
            // The exact type comparison skips positions of any other type, including classes
            // derived from DocumentPositionBooking. The cast in the foreach is therefore always
            // valid.
            foreach (DocumentPositionBooking booking in document.Positions.Where(w => w.GetType() == typeof(DocumentPositionBooking)))
            {
               if (booking.BusinessTransactionType == BusinessTransactionType.CashDifference)
               {
                  // Short-circuit order matters here: the null test protects ContainsKey, and
                  // ContainsKey protects the indexer from throwing KeyNotFoundException. A reason
                  // made only of whitespace still passes.
                  if ((booking.AdditionalFields == null) || !booking.AdditionalFields.ContainsKey("Reason") ||string.IsNullOrEmpty(booking.AdditionalFields["Reason"]))
                  {
                     errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Position, $"Reason for cash difference is mandatory in france (AdditionalFields[\"Reason\"].", string.Empty));
                  }
               }
            }
         }
         // The list holds the warnings in check order: invoice header, partner, then one entry per
         // cash-difference booking that has no reason.
         return errorList;
      }

      /// <summary>
      /// Requires document.Partner to be non-null, which both callers ensure before calling. One
      /// warning is added for each empty field, in a fixed order, and each message names its field.
      /// </summary>
      private static void _CheckInvoicePartnerFields(List<DocumentValidationError> errorList, Document document)
      {
         if (string.IsNullOrEmpty(document.Partner.Caption))
         {
            errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information: Caption.", string.Empty));
         }
         if (string.IsNullOrEmpty(document.Partner.Street))
         {
            errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information: Street.", string.Empty));
         }
         if (string.IsNullOrEmpty(document.Partner.StreetNumber))
         {
            errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information: StreetNumber.", string.Empty));
         }
         if (string.IsNullOrEmpty(document.Partner.PostalCode))
         {
            errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information: PostalCode.", string.Empty));
         }
         if (string.IsNullOrEmpty(document.Partner.City))
         {
            errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information: City.", string.Empty));
         }
         if (string.IsNullOrEmpty(document.Partner.CountryCode))
         {
            errorList.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Missing partner / customer information: CountryCode.", string.Empty));
         }
      }
   }
}
