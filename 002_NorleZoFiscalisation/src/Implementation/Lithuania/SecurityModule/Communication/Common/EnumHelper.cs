/*
 * Maps parameter identifiers to their wire value type and maps those type codes to CLR types. A
 * caller can then learn both how many bytes a parameter's value takes and what .NET type to
 * expect. Each lookup is a fixed switch, and any code not listed throws
 * ArgumentOutOfRangeException.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

internal static class EnumHelper
{
    /// <summary>
    /// Returns the value type recorded for each ParamIdCode. For example, SmRegistrationNr maps to
    /// Uint, so its value is read as four bytes, while OwnerVatId maps to Ulong and takes eight.
    /// Adding a new ParamIdCode requires a case here, or lookups for it throw.
    /// </summary>
    public static ParamTypeCode GetParamTypeForParamId(ParamIdCode paramId)
    {
        switch (paramId)
        {
            case ParamIdCode.SmIdentificationNr:
                return ParamTypeCode.String;

            case ParamIdCode.SmRegistrationNr:
                return ParamTypeCode.Uint;

            // OwnerVatId and OwnerCode are the only owner entries typed as Ulong.
            case ParamIdCode.OwnerVatId:
                return ParamTypeCode.Ulong;

            case ParamIdCode.SmSeriesNr:
                return ParamTypeCode.String;

            case ParamIdCode.CashRegistrationNr:
                return ParamTypeCode.String;

            case ParamIdCode.FbSoftVersion:
                return ParamTypeCode.Uint;

            case ParamIdCode.IekaSoftVersion:
                return ParamTypeCode.Uint;

            case ParamIdCode.OwnerCode:
                return ParamTypeCode.Ulong;

            case ParamIdCode.CashRegistrationId:
                return ParamTypeCode.String;

            case ParamIdCode.IekaFiscalDocQuantity:
                return ParamTypeCode.Uint;

            case ParamIdCode.IekaNonFiscalDocQuantity:
                return ParamTypeCode.Uint;

            case ParamIdCode.IekaZDocQuantity:
                return ParamTypeCode.Uint;

            // Date identifiers such as this one are typed Uint, which matches the four-byte uint
            // that ByteArrayHelper.ToDateTime reads.
            case ParamIdCode.IekaLastDocDate:
                return ParamTypeCode.Uint;

            case ParamIdCode.CryptogramProvisionDate:
                return ParamTypeCode.Uint;

            case ParamIdCode.OfflineDuration:
                return ParamTypeCode.Uint;

            case ParamIdCode.OfflineFiscalMaxQuantity:
                return ParamTypeCode.Uint;

            case ParamIdCode.OfflineZMaxQuantity:
                return ParamTypeCode.Uint;

            case ParamIdCode.OfflineNonFiscalMaxQuantity:
                return ParamTypeCode.Uint;

            case ParamIdCode.DayFiscalDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.DayNonFiscalDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentFiscalDocPayoutAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentFiscalDocSalesAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentFiscalDocSalesTaxAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentFiscalDocDateTime:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentFiscalDocDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentFiscalDocGeneralDocNr:
                return ParamTypeCode.Uint;

            // The hash identifiers are the only ones mapped to ByteArray. They are
            // CurrentFiscalDocHash, CurrentNonFiscalDocHash and CurrentZDocHash.
            case ParamIdCode.CurrentFiscalDocHash:
                return ParamTypeCode.ByteArray;

            case ParamIdCode.CurrentNonFiscalDocDateTime:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentNonFiscalDocDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentNonFiscalDocGeneralDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentNonFiscalDocHash:
                return ParamTypeCode.ByteArray;

            // The Gt general counters are Ulong, while the matching non-Gt general counters
            // further down are Uint. A mapping that differs from the actual layout would shift
            // every later field.
            case ParamIdCode.CurrentGenCountersGtPayoutAmount:
                return ParamTypeCode.Ulong;

            case ParamIdCode.CurrentGenCountersGtSalesTaxAmount:
                return ParamTypeCode.Ulong;

            case ParamIdCode.CurrentGenCountersGtSalesAmount:
                return ParamTypeCode.Ulong;

            case ParamIdCode.CurrentZDocPayoutAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentZDocSalesAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentZDocSalesTaxAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentZDocDateTime:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentZDocDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentZDocGeneralDocNr:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentZDocHash:
                return ParamTypeCode.ByteArray;

            case ParamIdCode.SystemParamsStatus:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentGenCountersIekaLastDocumentDate:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentGenCountersPayoutAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentGenCountersSalesTaxAmount:
                return ParamTypeCode.Uint;

            case ParamIdCode.CurrentGenCountersSalesAmount:
                return ParamTypeCode.Uint;
        }

        // Reached for any ParamIdCode without a case, because the switch has no default branch.
        throw new ArgumentOutOfRangeException();
    }
        
    /// <summary>
    /// Converts a type code to a CLR type. Custom maps to object, so callers get no specific type
    /// for it.
    /// </summary>
    public static Type GetTypeFromParamTypeCode(ParamTypeCode code)
    {
        switch (code)
        {
            case ParamTypeCode.Uint:
                return typeof(uint);

            case ParamTypeCode.Ulong:
                return typeof(ulong);

            case ParamTypeCode.String:
                return typeof(string);

            case ParamTypeCode.ByteArray:
                return typeof(byte[]);

            case ParamTypeCode.Custom:
                return typeof(object);

            default:
                // Covers values outside the five handled codes, including casts of undefined
                // integers to ParamTypeCode.
                throw new ArgumentOutOfRangeException(nameof(code), code, null);
        }
    }
}
