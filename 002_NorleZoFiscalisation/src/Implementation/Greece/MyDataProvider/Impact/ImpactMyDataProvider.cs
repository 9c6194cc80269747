/*
 * Sends Greek fiscal documents and card-payment signature requests to the Impact e-invoicing REST
 * API and turns the replies into fiscal and payment responses. StoreDocument maps a Document into
 * an EliseCoreDocument through GetImpactDocumentFromDocument and BuildDetail, writes the JSON to
 * the debug writer, posts it and reads the mark, uid and authentication code from the reply. Pay
 * builds a PosTransactionSignRequest and posts it to the signpos endpoint. Both get their client
 * from _GetRestClient, which picks the test or live base URL and keeps a cached authentication
 * response in the instance, logging in or refreshing before it attaches the access token.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using NorleZo.Common;
using NorleZo.Common.Globalization;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Payment;
using NorleZo.Fiscalisation.Model;
using NorleZo.Common.Extensions;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Vat = NorleZo.Fiscalisation.Model.Vat;
using AuthenticationResponse = NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.AuthenticationResponse;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact
{
    /// <summary>
    /// Impact-specific provider built on MyDataProviderBase; the base supplies Client,
    /// ClientConfiguration, CountryProperties, the storage provider, the debug writer and the
    /// shared Greek mapping helpers used below.
    /// </summary>
    public class ImpactMyDataProvider : MyDataProviderBase
    {
        /// <summary>
        /// Cached login result shared by every request of this instance; null until the first
        /// _GetRestClient call, which fills it and sets Expires locally from ExpiresInSeconds.
        /// </summary>
        private AuthenticationResponse _authenticationResponse;
        
        /// <summary>
        /// Live and test base URLs; each call site picks one from Client.TestClient.
        /// </summary>
        private static readonly string ImpactLiveUrl = "https://einvoiceapi.impact.gr";

        private static readonly string ImpactTestUrl = "https://einvoiceapiuat.impact.gr/";

        public ImpactMyDataProvider(FiscalClient client,
            ILogger logger, 
            GreeceFiscalProperties countryProperties, 
            FiscalDataStorageProvider documentStorageProvider,
            string uniqueCashRegisterId,
            IDebugInfoWriter debugInfoWriter) : base(client, logger, countryProperties, documentStorageProvider, uniqueCashRegisterId, debugInfoWriter)
        {
        }

        public override ElectronicPaymentResponse Pay(ElectronicPayment paymentData)
        {
            var vatNumber = TrustedFiscalModuleGreece.GetVatNumber(Client.CompanyVatNumber);
            NspCode? aquirer;
            // The configured acquirer is parsed case-insensitively; a missing or unknown value
            // sends a null NspCode instead of failing.
            if (!Enum.TryParse(ClientConfiguration.Aquirer, true, out NspCode aquirerCode))
            {
                aquirer = null;
            }
            else
            {
                aquirer = aquirerCode;
            }

            // BranchCode is null when the store number is not a whole number, the invoice type
            // follows the sign of the gross value, and Series is the same fixed "0" used for
            // documents.
            var request = new PosTransactionSignRequest
            {
                NspCode = aquirer,
                IssuerTin = vatNumber,
                IssueDate = paymentData.PaymentDate.LocalDateTime,
                BranchCode = int.TryParse(Client.StoreNumber, out int branchCode) ? branchCode : null,
                InvoiceTypeCode = GetInvoiceTypeFromDocumentType(paymentData.DocumentType, paymentData.GrossValue < 0),
                Series = "0",
                Identifier = paymentData.DocumentNumber,
                TotalNetAmount = (double)paymentData.NetValue,
                TotalVatAmount = (double)paymentData.TaxValue,
                TotalAmount = (double)paymentData.GrossValue,
                PaymentAmount = (double)paymentData.PaymentValue,
                TerminalId = paymentData.TerminalId,
                SignatureDurationType = SignatureDurationTypeCodes.H_24
            };

            // Getting the client may log in or refresh the token first, so this call can itself
            // throw on a failed login.
            var client = _GetRestClient(Client.TestClient ? ImpactTestUrl : ImpactLiveUrl);
            var requestFromDocument = new RestRequest($"PosTransactions/signpos");
            requestFromDocument.AddJsonBody(request);
            // The outcome is judged from the response properties below, not from an exception.
            var response = client.Execute<PosTransactionSignResponse>(requestFromDocument, Method.POST);

            // A reply counts as signed only when it is successful, has data and carries a
            // non-empty signature; anything else ends in the exception without the response
            // content.
            if (response.IsSuccessful && response.Data != null && !string.IsNullOrEmpty(response.Data.Signature))
            {
                return new ElectronicPaymentResponse
                {
                    ProviderSignatureMessage = response.Data.Input,
                    ProviderSignature = response.Data.Signature,
                    PaymentAmount = paymentData.PaymentValue
                };
            }
            else
            {
                throw new InvalidOperationException("Error fetching payment signature from Impact.");
            }
        }

        /// <summary>
        /// Maps, sends and records one document, returning the fiscal response built from Impact's
        /// mark, uid and authentication code, or logging and throwing when no usable reply comes
        /// back.
        /// </summary>
        public override FiscalResponse StoreDocument(Document document)
        {
            var documentFromDocument = GetImpactDocumentFromDocument(document, Client, FiscalStorageProvider.DocumentStorageProvider);

            // This call has to come before the header below, because it is what creates or renews
            // _authenticationResponse; on a first call the field is still null before it.
            var client = _GetRestClient(Client.TestClient ? ImpactTestUrl : ImpactLiveUrl);
            var requestFromDocument = new RestRequest($"Invoice/json");
            requestFromDocument.AddParameter("APIKey", _authenticationResponse.AccessToken, ParameterType.HttpHeader);
            var camelCaseContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() };
            // This string is only for the debug writer; the body itself is serialised by the
            // client with the same camel-case settings set up in _GetRestClient, so the logged
            // JSON matches what is sent.
            var jsonBody = JsonConvert.SerializeObject(documentFromDocument, new JsonSerializerSettings
            {
                ContractResolver = camelCaseContractResolver,
                Formatting = Formatting.Indented
            });
            DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), jsonBody, DebugInfoTypes.Request);
            requestFromDocument.AddJsonBody(documentFromDocument);
            var response = client.Execute<ImpactInvoiceResponse>(requestFromDocument, Method.POST);
            DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), response.Content, DebugInfoTypes.Response);
            // Debug info is cleared after both request and response are written, so nothing
            // carries over to the next document.
            DebugInfoWriter.ClearDebugInfo();

            // A 409 Conflict reply is handled like success as long as it has a body, and on that
            // status the Success flag is not checked.
            if (response.IsSuccessful || response.StatusCode == HttpStatusCode.Conflict)
            {
                if (response.Data != null)
                {
                    if (response.Data.Success || response.StatusCode == HttpStatusCode.Conflict)
                    {
                        // Without a mark the tax id is null and is passed on as such.
                        var taxId = response.Data.Mark.HasValue ? response.Data.Mark.Value.ToString() : null;
                        var uid = response.Data.Uid;
                        var signature = response.Data.AuthenticationCode;
                        // The QR code string stands in for the URL when the reply has no URL.
                        var url = !string.IsNullOrEmpty(response.Data.Url) ? response.Data.Url : response.Data.QrCodeString;

                        // Values for the SAF output, keyed with the Greek labels they are shown
                        // under.
                        var safValues = new Dictionary<string, string>(){{"MARK", taxId}, {"Σ/Α", signature}, {"Μοναδικός Κωδικός", uid} };

                        return _getFiscalResponse(taxId, document.GetTaxPositions(true, null, CountryProperties.NetValuePositionCalculation).ToList(), url, uid, signature, safValues);
                    }
                }
            }

            // Every path that did not return lands here: HTTP failure, empty data, or a 2xx reply
            // with Success false; the raw content is logged before throwing.
            Logger.LogCritical($"Error '{response.Content}' sending data to Impact e-invoice portal.");
            throw new InvalidOperationException("Error sending data to Impact e-invoice portal.");
        }

        /// <summary>
        /// Static and free of instance state, so the whole mapping can be run on its own; the
        /// payload's totals are derived from the built lines rather than from the document's own
        /// totals.
        /// </summary>
        internal static EliseCoreDocument GetImpactDocumentFromDocument(Document document, FiscalClient fiscalClient, IDocumentStorageProvider documentStorageProvider)
        {
            // A negative total gross marks a reverse document; the multiplier then flips every
            // amount, e.g. a position net of -10.00 is sent as 10.00.
            var isReverseDocument = document.GetTotalGrossAmount() < 0;
            var valueMultiplier = isReverseDocument ? -1 : 1;

            var vatNumber = TrustedFiscalModuleGreece.GetVatNumber(fiscalClient.CompanyVatNumber);
            var invoiceTypeCode = GetInvoiceTypeFromDocumentType(document.DocumentType, isReverseDocument);

            // Issuer from the fiscal client: Branch keeps the raw store number while BranchCode is
            // null for a non-numeric one such as "12A", and the country code falls back to "GR".
            var refs = new ImpactParty()
            {
                Vat = vatNumber,
                RegisteredName = fiscalClient.CompanyName,
                Branch = fiscalClient.StoreNumber?.ToString(),
                BranchCode = int.TryParse(fiscalClient.StoreNumber, out int branchCode) ? branchCode : null,
                Address = fiscalClient.CompanyAddress != null ? new ImpactAddress()
                {
                    City = fiscalClient.CompanyAddress.City,
                    Street = fiscalClient.CompanyAddress.Street,
                    Number = fiscalClient.CompanyAddress.StreetNumber,
                    Postal = fiscalClient.CompanyAddress.PostalCode,
                    CountryCode = CultureInfo.GetIsoAlpha2Code(fiscalClient.CompanyAddress.CountryCode, "GR"),
                } : null
            };

            // A counterparty is only sent for a partner that is not private; with no partner or a
            // private one it stays null.
            ImpactParty counterParty = null;
            if (document.Partner != null && document.Partner.PartnerType != PartnerType.Private)
            {
                counterParty = new ImpactParty()
                {
                    Vat = document.Partner.VatNumber,
                    RegisteredName = document.Partner.Caption,
                    Branch = "0",
                    Address = new ImpactAddress()
                    {
                        City = document.Partner.City,
                        Street = document.Partner.Street,
                        Number = document.Partner.StreetNumber,
                        Postal = document.Partner.PostalCode,
                        CountryCode = CultureInfo.GetIsoAlpha2Code(document.Partner.CountryCode, "GR"),
                    }
                };
            }

            // Marks of connected earlier documents, resolved through the storage provider by the
            // base class.
            var connectedMarks = ResolveConnectedMarksAsLong(document, documentStorageProvider);

            // lineNo is passed by ref so positions and expanded sub-items share one running count.
            var lineNo = 1;
            var itemLines = new List<ImpactDetail>();
            foreach (var item in document.GetItemAndBookingPositions())
            {
                if (item.Type == DocumentPositionType.Item &&
                    item is DocumentPositionItem positionItem &&
                    positionItem.UseSubItemVatCalculation == true &&
                    item is DocumentPositionItem itemPosition && itemPosition.SubItems?.Count > 0)
                {
                    foreach (var subItem in itemPosition.SubItems)
                    {
                        itemLines.Add(BuildDetail(subItem, ref lineNo, valueMultiplier));
                    }
                }
                else
                {
                    itemLines.Add(BuildDetail(item, ref lineNo, valueMultiplier));
                }
            }

            // Header totals are sums of the already rounded line values, so they always agree with
            // the lines; gross is net plus VAT rounded again.
            var totalNetAmount = Math.Round(itemLines.Sum(d => d.NetTotal), 2);
            var totalVatAmount = Math.Round(itemLines.Sum(d => d.VatTotal), 2);
            var totalAmount = Math.Round(totalNetAmount + totalVatAmount, 2);

            // Classifications are grouped by category and type; a null type joins as an empty text
            // and comes back out as null. Two lines with the same category and type and amounts
            // 5.00 and 7.50 give one entry of 12.50.
            var classificationSummaries = itemLines.Where(d => d.IncomeClassifications != null).SelectMany(d => d.IncomeClassifications).GroupBy(c => c.ClassificationCategoryCode + "|" + c.ClassificationTypeCode).Select(g => new ImpactClassification
            {
                ClassificationCategoryCode = g.Key.Split('|')[0],
                ClassificationTypeCode = string.IsNullOrEmpty(g.Key.Split('|')[1]) ? null : g.Key.Split('|')[1],
                Amount = Math.Round(g.Sum(c => c.Amount), 2)
            }).ToList();

            var summaries = new ImpactSummaries()
            {
                TotalNetAmount = totalNetAmount,
                TotalVATAmount = totalVatAmount,
                TotalGrossValue = totalAmount,
                TotalPayableAmount = totalAmount,
                IncomeClassifications = classificationSummaries.Count > 0 ? classificationSummaries : null
            };

            // One VAT entry per VAT category code, with the rate looked up in the supported
            // definitions; with no match the Name formats to an empty text and Percentage is null.
            // The "0.##" format writes 24 as "24" and 13.5 as "13.5".
            var vatAnalysis = itemLines.GroupBy(d => d.VatCategoryCode).Select(g =>
            {
                var netTotal = Math.Round(g.Sum(d => d.NetTotal), 2);
                var vatAmount = Math.Round(g.Sum(d => d.VatTotal), 2);

                var correspondingVat = GreeceValidation.SupportedVatDefinitions.FirstOrDefault(v => v.VatIdentification == g.Key);
                return new ImpactVat
                {
                    Name = $"{correspondingVat?.VatPercent:0.##}",
                    MyDataCode = g.Key,
                    Percentage = correspondingVat?.VatPercent,
                    UnderlyingValue = netTotal,
                    VatAmount = vatAmount,
                    GrossAmount = Math.Round(netTotal + vatAmount, 2)
                };
            }).ToList();

            // Each payment is mapped through the Greek payment-type table; an unmapped type throws
            // and aborts the whole mapping, and amounts are flipped with the document's sign.
            var paymentMethods = document.Payments.Select(p =>
            {
                if (!GreeceValidation.PaymentTypeDictionary.ContainsKey(p.PaymentType.Value))
                {
                    throw new NotImplementedException($"Payment type '{p.PaymentType.Value}' not implemented.");
                }

                var impactPayment = new ImpactPaymentMethod
                {
                    PaymentMethodTypeCode = GreeceValidation.PaymentTypeDictionary[p.PaymentType.Value],
                    Amount = Math.Round(p.Amount, 2) * valueMultiplier
                };

                // Card details are copied only for EC and credit-card payments that carry card
                // data.
                if (p.PaymentType.Value.In(PaymentType.EcCard, PaymentType.CreditCard) && p.CardData != null)
                {
                    impactPayment.TransactionId = p.CardData.TransactionId;
                    impactPayment.TerminalId = p.CardData.TerminalId;
                    impactPayment.ProvidersSignature = p.CardData.ProviderSignature;
                    impactPayment.Auth = p.CardData.AuthorizationCode;
                    impactPayment.Rrn = p.CardData.TransactionNumber;
                }

                return impactPayment;
            }).ToList();

            // Document type, currency, series, transmission method and delay code are fixed
            // values; the internal id falls back to the GUID text, and payment details are null
            // when there are no payments.
            var documentFromDocument = new EliseCoreDocument()
            {
                InvoiceTypeCode = invoiceTypeCode,
                DocumentTypeCode = "INVOICE",
                CurrencyCode = "EUR",
                Series = "0",
                Number = document.DocumentNumber,
                DateIssued = document.BookDate.LocalDateTime,
                MultipleConnectedMarks = connectedMarks,
                Issuer = refs,
                CounterParty = counterParty,
                Details = itemLines,
                Summaries = summaries,
                VatAnalysis = vatAnalysis,
                DistributionDetails = new ImpactDistributionDetails()
                {
                    InternalDocumentId = document.DocumentId ?? document.DocumentGuid.ToString()
                },
                AdditionalDetails = new ImpactAdditionalDetails()
                {
                    AccountingDepartmentEmails = new List<string> { string.Empty },
                    TransmissionMethod = "A",
                    AvoidEmailGrouping = false
                },
                IsDelayedCode = 0,
                PaymentDetails = paymentMethods.Count <= 0 ? null : new ImpactPaymentDetails
                {
                    PaymentMethods = paymentMethods
                }
            };

            return documentFromDocument;
        }

        /// <summary>
        /// Builds one detail line and advances the caller's line counter. Net and VAT are each
        /// rounded to 2 places before the sign flip, with VAT as gross minus net: net 8.064 and
        /// gross 10.00 give net 8.06, VAT 1.94 and total 10.00.
        /// </summary>
        private static ImpactDetail BuildDetail(IBusinessTransactionTypePosition pos, ref int lineNo, int valueMultiplier)
        {
            var net = Math.Round(pos.NetValue, 2) * valueMultiplier;
            var vat = Math.Round(pos.GrossValue - pos.NetValue, 2) * valueMultiplier; // NOTE: Ensures vat belongs to netValue
            // General-expense lines get VAT category 8 and are sent without quantity or unit.
            var generalExpensesVat = pos.BusinessTransactionType == BusinessTransactionType.GeneralExpense;

            // Caption and code come from the item or booking position; any other position type
            // sends null for both.
            string description =
                pos is DocumentPositionItem item ? item.ItemCaption :
                pos is DocumentPositionBooking booking ? booking.Caption : null;

            string code =
                pos is DocumentPositionItem itemObj ? itemObj.ItemId :
                pos is DocumentPositionBooking bookingObj ? bookingObj.Identifier : null;


            // Quantity is null for non-item positions and otherwise takes the document's sign.
            var quantity = (pos as DocumentPositionItem)?.Quantity * valueMultiplier;

            int? vatCategory =
                generalExpensesVat
                    ? 8
                    : pos.VatIdentification;

            var vatExemptionCategory = GetVatExemptionCategory(pos.BusinessTransactionType, pos.VatIdentification);
            // Positions of the Start business type get record type 6; all others send none.
            var recordTypeCode = pos.BusinessTransactionType == BusinessTransactionType.Start ? 6 : (int?)null;

            List<ImpactClassification> incomeClassification = null;
            // Booking positions carry no income classification.
            var classifications = pos.Type != DocumentPositionType.Booking ? GetIncomeClassificationForPosition(pos, valueMultiplier) : null;
            if(classifications != null)
            {
                incomeClassification = classifications.Select(c => new ImpactClassification
                {
                    ClassificationCategoryCode = c.ClassificationCategory,
                    ClassificationTypeCode = c.ClassificationType,
                    Amount = c.Amount
                })
                .ToList();
            }

            // UnitPrice is the absolute net per unit rounded to 6 places, e.g. net 10.00 over
            // quantity 3 gives 3.333333; it is null when quantity is missing or zero, which also
            // avoids dividing by zero.
            var detail = new ImpactDetail
            {
                LineNo = lineNo++,
                Code = code,
                Descriptions = description is null
                    ? null
                    : new List<string> { description },
                Quantity = generalExpensesVat ? null : quantity,
                MeasurementUnitCode = generalExpensesVat
                    ? null
                    : 1, // Always '1' - Units
                UnitPrice = quantity is null || quantity == 0m
                    ? null
                    : Math.Abs(Math.Round(net / quantity.Value, 6)),
                NetTotal = net,
                VatTotal = vat,
                Total = Math.Round(net + vat, 2),
                VatCategoryCode = vatCategory,
                VatExemptionCategoryCode = vatExemptionCategory,
                RecordTypeCode = recordTypeCode,
                IncomeClassifications = incomeClassification
            };

            return detail;
        }

        /// <summary>
        /// Creates a fresh client on every call but reuses the cached token, renewing it only when
        /// the access token has expired.
        /// </summary>
        protected override RestClient _GetRestClient(string baseUrl)
        {
            var client = new RestClient(baseUrl);
            client.UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
                Formatting = Formatting.Indented,
            });
            // Nothing is renewed while a cached access token is still within its expiry.
            if (this._authenticationResponse == null || this._authenticationResponse.Expires <= DateTimeOffset.Now)
            {
                // A full login is needed when there is no cached token or the refresh token has
                // also expired.
                if (this._authenticationResponse == null || DateTimeOffset.Now >= this._authenticationResponse.RefreshToken.Expires)
                {
                    var authenticationRequest = new RestRequest("authentication/login");
                    var vatNumber = Client.CompanyVatNumber;
                    // The "TEST_" prefix is matched case-insensitively and cut off by length, so
                    // "test_123456789" logs in as "123456789".
                    if (vatNumber.ToUpper().StartsWith("TEST_"))
                    {
                        vatNumber = vatNumber.Substring("TEST_".Length);
                    }
                    authenticationRequest.AddJsonBody(new AuthenticationRequest(vatNumber, ClientConfiguration.LicenseKey));
                    // The expiry is counted from before the request, so it errs early: 3600
                    // seconds from a 10:00:00 start expires at 11:00:00 even if the reply arrives
                    // at 10:00:02.
                    var timeBeforeRequest = DateTimeOffset.Now;
                    var authenticationResponse = client.Execute<AuthenticationResponse>(authenticationRequest, Method.POST);
                    // A failed login throws, which also fails the Pay or StoreDocument call that
                    // triggered it.
                    if (!authenticationResponse.IsSuccessful)
                        throw new InvalidOperationException("Authentication request failed.");

                    this._authenticationResponse = authenticationResponse.Data;
                    this._authenticationResponse.Expires = timeBeforeRequest.AddSeconds(this._authenticationResponse.ExpiresInSeconds);
                }
                else if (DateTimeOffset.Now > this._authenticationResponse.Expires && DateTimeOffset.Now < this._authenticationResponse.RefreshToken.Expires)
                {
                    var authenticationRequest = new RestRequest("authentication/refresh");
                    authenticationRequest.AddParameter("refreshToken", this._authenticationResponse.RefreshToken.Token, ParameterType.QueryString);
                    var authenticationResponse = client.Execute<AuthenticationResponse>(authenticationRequest, Method.POST);
                    if (authenticationResponse.IsSuccessful)
                    {
                        this._authenticationResponse = authenticationResponse.Data;
                    }
                }
            }

            // The access token is attached both as a bearer token and as an APIKey default header
            // on every request from this client.
            client.Authenticator = new JwtAuthenticator(this._authenticationResponse.AccessToken);

            client.AddDefaultHeader("APIKey", this._authenticationResponse.AccessToken);

            return client;
        }
    }
}
