using Microsoft.Extensions.Logging;
using NorleZo.Common.Extensions;
using NorleZo.Cloud.Shared.Models.Other;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Common.Security.Utilities;
using NorleZo.Fiscalisation.Helpers;
using NorleZo.Fiscalisation.Implementation.CSV;
using NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;
using NorleZo.Fiscalisation.Implementation.Hungary.NavApi;
using NorleZo.Fiscalisation.Implementation.Hungary.NavApi.CashRegister;
using NorleZo.Fiscalisation.Implementation.Hungary.NavApi.GeneralLedger;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Device;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Exceptions;
using NorleZo.Fiscalisation.Model.Fiscalisation;
using NorleZo.Fiscalisation.Model.Report;
using NorleZo.Fiscalisation.Model.Shared;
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
       {BarcodeType.EAN13, barcodeTypes.EAN13 },
       {BarcodeType.EAN8, barcodeTypes.EAN8 }
    });



    /// <summary>
    /// Several shop kinds (Proforma, StockModification, PromotionalItemOut) have no counterpart and
    /// are reported as NonFiscal, so one service code stands for more than one local kind and the
    /// mapping cannot be reversed. A kind missing from this table makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<DocumentType, documentType> DocumentTypeDictionary = new Dictionary<DocumentType, AdeleServiceHungary.documentType>(){
            {DocumentType.NonFiscal,AdeleServiceHungary.documentType.NonFiscal},
            {DocumentType.Receipt,AdeleServiceHungary.documentType.Receipt},
            {DocumentType.DayOpening,AdeleServiceHungary.documentType.DayOpening},
            {DocumentType.PayIn,AdeleServiceHungary.documentType.PayIn},
            {DocumentType.PayOut,AdeleServiceHungary.documentType.PayOut},
            {DocumentType.Invoice,AdeleServiceHungary.documentType.Invoice},
            {DocumentType.Proforma,AdeleServiceHungary.documentType.NonFiscal},
            {DocumentType.StockModification,AdeleServiceHungary.documentType.NonFiscal},
            {DocumentType.PromotionalItemOut,AdeleServiceHungary.documentType.NonFiscal}

        };

    /// <summary>
    /// Both BankCard and BankCardLocal map to Bankcard, and every non-cash, non-card kind collapses
    /// to Other, so reported totals per service code merge these kinds. A new PaymentType must be
    /// added here or an indexer lookup throws.
    /// </summary>
    public static Dictionary<PaymentType, paymentType> PaymentTypeDictionary = new Dictionary<PaymentType, AdeleServiceHungary.paymentType>(){
            {PaymentType.Cash,AdeleServiceHungary.paymentType.Cash},
            {PaymentType.GiftCard,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Proforma,AdeleServiceHungary.paymentType.Other},
            {PaymentType.BankCard,AdeleServiceHungary.paymentType.Bankcard},
            {PaymentType.Internal,AdeleServiceHungary.paymentType.Other},
            {PaymentType.BankCardLocal,AdeleServiceHungary.paymentType.Bankcard},
            {PaymentType.Voucher,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Complimentary,AdeleServiceHungary.paymentType.Other},
            {PaymentType.ExternalPayment,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Check,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Gateway,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Wire,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Shopback,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Invoice,AdeleServiceHungary.paymentType.Other},
            {PaymentType.Foreign,AdeleServiceHungary.paymentType.Other},
        };
}
