/*
 * Packs a Canadian fiscal result into a FiscalResponse and reads it back. GetFiscalResponseCanada
 * stores the country-specific values in an object dictionary keyed by the names of the extension
 * accessors below, and each accessor reads its own key and casts it back to a typed value.
 * CheckCountryAdditionalFields uses reflection over the same public static methods to confirm that
 * a dictionary holds every accessor's key. Adding an accessor without adding its key in
 * GetFiscalResponseCanada therefore makes that check throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Canada.Models;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Canada;

public static class FiscalResponseCanada
{
   public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
   {
      if (additionalFields == null)
      {
         throw new ArgumentNullException(nameof(additionalFields));
      }

      // Every public static method except the two excluded below counts as a field accessor.
      // Without FlattenHierarchy, the static methods inherited from object are not listed.
      foreach (MethodInfo extensionMethod in typeof(FiscalResponseCanada).GetMethods(BindingFlags.Public | BindingFlags.Static))
      {
         // Any new public static helper must be added to this exclusion, or its name will be
         // demanded as a field.
         if (extensionMethod.Name == nameof(CheckCountryAdditionalFields) || extensionMethod.Name == nameof(GetFiscalResponseCanada))
         {
            continue;
         }

         // Only key presence is checked; a null or wrongly typed value passes here and can fail
         // later in its accessor's cast.
         if (!additionalFields.ContainsKey(extensionMethod.Name))
         {
            throw new MissingMemberException($"Field '{extensionMethod.Name}' does not exist.");
         }
      }
   }

   public static FiscalResponse GetFiscalResponseCanada(
      int fiscalisationDocumentNumber,
      List<DocumentTaxPosition> taxPositions,
      long fiscalDocumentStartTime,
      string signature,
      string cashRegisterId,
      Dictionary<string, string> printingFields,
      string errorDescription,
      string qrCode,
      string concatenatedString,
      int countTransactions,
      int countPaymentTransactions,
      string casEssai,
      string noTrans,
      string psiNoTrans,
      string psiDatTrans,
      string noLot,
      string datLog,
      string noTPS,
      string noTVQ,
      string jsonVersi,
      string datTrans,
      string deviceIdentifier,
      string signatureDate,
      string thumbprint,
      ReprintType? reprintType,
      string fiscalDocumentNumber,
      decimal lastPositionNetValueAdjustment,
      List<ResponseError> errors)
   {
      // Keys come from nameof on the accessors, so renaming an accessor renames its key and keeps
      // writer and reader matched. Each of the nineteen accessors has exactly one entry here, so
      // these keys satisfy CheckCountryAdditionalFields.
      var additionalData = new Dictionary<string, object>
      {
         { nameof(NoTrans), noTrans },
         { nameof(DatTrans), datTrans },
         { nameof(DeviceIdentifier), deviceIdentifier },
         { nameof(SignatureDate), signatureDate },
         { nameof(Thumbprint), thumbprint },
         { nameof(ReprintType), reprintType },
         { nameof(Errors), errors },
         { nameof(LastPositionNetValueAdjustment), lastPositionNetValueAdjustment },
         { nameof(ConcatenatedString), concatenatedString },
         { nameof(CountTransactions), countTransactions },
         { nameof(CountPaymentTransactions), countPaymentTransactions },
         { nameof(CasEssai), casEssai },
         { nameof(PsiNoTrans), psiNoTrans },
         { nameof(PsiDatTrans), psiDatTrans },
         { nameof(NoLot), noLot },
         { nameof(DatLog), datLog },
         { nameof(NoTPS), noTPS },
         { nameof(NoTVQ), noTVQ },
         { nameof(JsonVersi), jsonVersi }
      };

      // psiNoTrans goes both into additionalData and into the last constructor argument; the other
      // parameters missing from the dictionary reach only the constructor.
      return new FiscalResponse(FiscalCountry.Canada,
                                fiscalisationDocumentNumber,
                                fiscalDocumentNumber,
                                taxPositions,
                                fiscalDocumentStartTime,
                                signature,
                                cashRegisterId,
                                string.Empty,
                                printingFields,
                                additionalData,
                                null,
                                errorDescription,
                                null,
                                qrCode,
                                psiNoTrans);
   }

   /// <summary>
   /// These string accessors use plain casts: a null entry reads as null, and a non-string value
   /// throws InvalidCastException.
   /// </summary>
   public static string NoTrans(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(NoTrans)];
   }

   public static string DatTrans(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(DatTrans)];
   }

   public static string DeviceIdentifier(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(DeviceIdentifier)];
   }

   public static string SignatureDate(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(SignatureDate)];
   }

   public static string Thumbprint(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(Thumbprint)];
   }

   /// <summary>
   /// The entry was stored as a nullable enum. The ?. operator turns null into null; otherwise
   /// ToString gives the member name, or the number if the value matches no member.
   /// </summary>
   public static string ReprintType(this FiscalResponse fiscalResponse)
   {
      return fiscalResponse.AdditionalFields[nameof(ReprintType)]?.ToString();
   }

   /// <summary>
   /// Direct cast: the entry must be a List&lt;ResponseError&gt; or null.
   /// </summary>
   public static List<ResponseError> Errors(this FiscalResponse fiscalResponse)
   {
      return (List<ResponseError>)fiscalResponse.AdditionalFields[nameof(Errors)];
   }

   /// <summary>
   /// Formats with the invariant culture, so a stored 1.5m reads as "1.5" even where the current
   /// culture uses a comma. A null entry yields an empty string rather than null.
   /// </summary>
   public static string LastPositionNetValueAdjustment(this FiscalResponse fiscalResponse)
   {
      return Convert.ToString(fiscalResponse.AdditionalFields[nameof(LastPositionNetValueAdjustment)], CultureInfo.InvariantCulture);
   }

   public static string ConcatenatedString(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(ConcatenatedString)];
   }

   /// <summary>
   /// Unboxes the stored object as long and then narrows it to int, so the entry must hold a boxed
   /// long.
   /// </summary>
   public static int CountTransactions(this FiscalResponse fiscalResponse)
   {
      return (int)(long)fiscalResponse.AdditionalFields[nameof(CountTransactions)];
   }

   /// <summary>
   /// Same long-then-int unboxing as CountTransactions.
   /// </summary>
   public static int CountPaymentTransactions(this FiscalResponse fiscalResponse)
   {
      return (int)(long)fiscalResponse.AdditionalFields[nameof(CountPaymentTransactions)];
   }

   public static string CasEssai(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(CasEssai)];
   }

   public static string PsiNoTrans(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(PsiNoTrans)];
   }

   public static string PsiDatTrans(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(PsiDatTrans)];
   }

   public static string NoLot(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(NoLot)];
   }

   public static string DatLog(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(DatLog)];
   }

   public static string NoTPS(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(NoTPS)];
   }

   public static string NoTVQ(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(NoTVQ)];
   }

   public static string JsonVersi(this FiscalResponse fiscalResponse)
   {
      return (string)fiscalResponse.AdditionalFields[nameof(JsonVersi)];
   }
}
