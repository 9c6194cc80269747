/*
 * Builds the Lithuanian i.EKA package pieces. It creates a package header from client and
 * configuration data, and a document whose body is chosen by document type. It also parses
 * special-goods sales from JSON and totals them into the fiscal day's additional data. Aggregation
 * goes through the static _iekaSpecialGoodMap and _RoundIeka.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Implementation.Lithuania.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Lithuania;

public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<
    ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties
>, IDisposable
{
    private static void AddSpecialGoodsSales(FiscalDayDocument result, string specialGoodSalesString)
    {
        // Null, empty or whitespace input leaves the fiscal day unchanged.
        if (string.IsNullOrWhiteSpace(specialGoodSalesString)) return;

        var specialGoodSales = JsonConvert.DeserializeObject<List<DocumentSpecialGoodsSale>>(specialGoodSalesString);

        // A JSON null literal or an empty array also leaves additionalData untouched.
        if (specialGoodSales is { Count: > 0 })
        {
            // Existing additionalData is kept, but its specialGoodsSales array is replaced rather
            // than appended to.
            result.fiscalDay.additionalData ??= new();
            // Every alcoholic beverage entry falls into one row with a fixed goods name, while
            // other groups get one row per group and good. For example, two alcohol entries with
            // amounts 10 and 5 become a single row with amount 15 before rounding.
            result.fiscalDay.additionalData.specialGoodsSales = specialGoodSales
                .GroupBy(sgs => new
                {
                    sgs.SpecialGoodsGroup,
                    SpecialGood = sgs.SpecialGoodsGroup != ItemTypeClassification.AlcoholicBeverage ? sgs.SpecialGood : "Alkoholiniai gėrimai"
                })
                .Select(sgs =>
                    new SpecialGoodsSale
                    {
                        goodsGroup = _iekaSpecialGoodMap[sgs.Key.SpecialGoodsGroup],
                        goods = sgs.Key.SpecialGood,
                        goodsTotalSalesAmount = _RoundIeka(sgs.Sum(sg => sg.SpecialGoodAmount)),
                        goodsTotalSalesQuantity = _RoundIeka(sgs.Sum(sg => sg.SpecialGoodQuantity))
                    }
                )
                .ToArray();
        }
    }

    /// <summary>
    /// The VAT number is sent only when it starts with "LT" in any letter case; otherwise,
    /// including when it is null, the field is null.
    /// </summary>
    public static PackageHeader GetIekaPackageHeader(FiscalClient client, ClientConfigurationLithuania clientConfig)
    {
        var header = new PackageHeader()
        {
            certID = clientConfig.IekaSecurityModuleCertificateId,
            cashRegisterRegistrationNo = clientConfig.CashRegisterRegistrationNo,
            securityModuleRegistrationNo = clientConfig.SecurityModuleRegistrationNo,

            fileVersion = "i.EKA SM 1.2.",


            softwareCompanyName = client.CashRegister.Software.SoftwareCompany,
            softwareName = client.CashRegister.Software.Brand,
            softwareVersion = client.CashRegister.Software.Version,


            registrationNumber = client.CompanyBusinessIdenticationNumber,


            VATRegistrationNumber = client.CompanyVatNumber?.ToUpper().StartsWith("LT") == true ? client.CompanyVatNumber : null
        };

        return header;
    }

    public static Document GetReceiptDocument(Fiscalisation.Model.Document.Document document,
        SmDocumentInfoBase smInfos, string locationId, ClientConfigurationLithuania clientConfig,
        ILogger logger)
    {
        // The header is built first, so GetNextDocumentHeader runs before the type check. Only
        // Receipt is handled, and any other type throws NotSupportedException.
        return new Document
        {
            documentHeader = GetNextDocumentHeader(document, smInfos, locationId, clientConfig, logger),
            Item = document.DocumentType switch
            {
                DocumentType.Receipt => _getIekaReceipt(document),
                _ => throw new NotSupportedException($"DocumentType '{document.DocumentType}' not supported.")
            }
        };
    }
}
