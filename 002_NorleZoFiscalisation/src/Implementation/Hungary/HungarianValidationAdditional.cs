using Microsoft.Extensions.Logging;
using NorleZo.Common.Extensions;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using RestSharp;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Hungary;

/// <summary>
/// Static lookup tables that translate shop barcode, document and payment kinds into the enum
/// values used by the Hungarian service client.
/// </summary>
public class HungarianValidationAdditional : HungarianValidation
{
    public HungarianValidationAdditional()
    {
    }

    /// <summary>
    /// Only three barcode kinds have a service code. Other BarcodeType values are absent, so
    /// callers must use TryGetValue or expect KeyNotFoundException. The wrapper blocks adding
    /// entries, but unlike the two tables below this field is readonly.
    /// </summary>
    public static readonly ReadOnlyDictionary<BarcodeType, barcodeTypes> BarcodeTypeDictionary = new ReadOnlyDictionary<BarcodeType, barcodeTypes>(new Dictionary<BarcodeType, barcodeTypes>()
    {
       {BarcodeType.Code128, barcodeTypes.CODE128 },
       {BarcodeType.Ean13, barcodeTypes.EAN13 },
       {BarcodeType.Ean8, barcodeTypes.EAN8 }
    });



    /// <summary>
    /// Several shop kinds (NullReceipt, LongTermOrder, PreliminaryReceipt, PrintingReceipt) have no counterpart and
    /// are reported as NonFiscal, so one service code stands for more than one local kind and the
    /// mapping cannot be reversed. A kind missing from this table makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<DocumentType, documentType> DocumentTypeDictionary = new Dictionary<DocumentType, AdeleServiceHungary.documentType>(){
            {DocumentType.NullReceipt,AdeleServiceHungary.documentType.NonFiscal},
            {DocumentType.Receipt,AdeleServiceHungary.documentType.Receipt},
            {DocumentType.Refund,AdeleServiceHungary.documentType.Refund},
            {DocumentType.OpeningBalance,AdeleServiceHungary.documentType.DayOpening},
            {DocumentType.PayIn,AdeleServiceHungary.documentType.PayIn},
            {DocumentType.PayOut,AdeleServiceHungary.documentType.PayOut},
            {DocumentType.Invoice,AdeleServiceHungary.documentType.Invoice},
            {DocumentType.LongTermOrder,AdeleServiceHungary.documentType.NonFiscal},
            {DocumentType.PreliminaryReceipt,AdeleServiceHungary.documentType.NonFiscal},
            {DocumentType.PrintingReceipt,AdeleServiceHungary.documentType.NonFiscal}

        };

    /// <summary>
    /// EcCard and CreditCard both map to Bankcard, and every non-cash, non-card kind collapses
    /// to Other, so reported totals per service code merge these kinds. A new PaymentType must be
    /// added here or an indexer lookup throws.
    /// </summary>
    public static Dictionary<PaymentType, paymentType> PaymentTypeDictionary = new Dictionary<PaymentType, AdeleServiceHungary.paymentType>(){
            {PaymentType.Cash,AdeleServiceHungary.paymentType.Cash},
            {PaymentType.BankAccount,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Cheque,AdeleServiceHungary.paymentType.Other},
            {PaymentType.EcCard,AdeleServiceHungary.paymentType.Bankcard},
            {PaymentType.Loyalty,AdeleServiceHungary.paymentType.Other},
            {PaymentType.CreditCard,AdeleServiceHungary.paymentType.Bankcard},
            {PaymentType.CreditNote,AdeleServiceHungary.paymentType.Other},
            {PaymentType.CustomerCard,AdeleServiceHungary.paymentType.Other},
            {PaymentType.MobilePhoneApps,AdeleServiceHungary.paymentType.Other},
            {PaymentType.NoCash,AdeleServiceHungary.paymentType.Other},
            {PaymentType.MultiPurposeVoucher,AdeleServiceHungary.paymentType.Other},
            {PaymentType.SinglePurposeVoucher,AdeleServiceHungary.paymentType.Other},
            {PaymentType.PaymentProvider,AdeleServiceHungary.paymentType.Other},
            {PaymentType.None,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Deposit,AdeleServiceHungary.paymentType.Other},
        };
}
