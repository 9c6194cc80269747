/*
 * Sends fiscal documents and payment-signature requests to a remote Greek e-invoicing REST service
 * and turns its replies into fiscal responses. Pay posts a payment-signature request keyed by a
 * composite uid and returns the signature from the reply. StoreDocument converts a Document
 * through GetMyDataFromDocument, posts the result, records request and response as debug info, and
 * maps one successful result into a FiscalResponse with printing fields and a QR value.
 * GetMyDataFromDocument resolves fiscal references through the storage provider, flips signs when
 * the gross total is negative, emits one detail line per position or sub-item, and totals those
 * lines into the summary. Both calls choose the test or live base address from the client's
 * TestClient flag, and each unsuccessful or unexpected reply ends in an InvalidOperationException.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Payment;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Response;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using Address = NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Address;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer
{
    /// <summary>
    /// Takes Client, ClientConfiguration, logging, the debug writer, invoice-type mapping and the
    /// final FiscalResponse builder from the base class, and adds the wire format and the HTTP
    /// calls on top of them.
    /// </summary>
    public sealed class PrimerMyDataProvider : MyDataProviderBase
    {
        /// <summary>
        /// Base addresses, selected by Client.TestClient in _GetRestClient and by isTest in
        /// GetRestClient.
        /// </summary>
        private static string PrimerLiveUrl = "https://wp-mydataapi.primer.gr";
        private static string PrimerTestUrl = "https://test-mydataapi.primer.gr";

        public PrimerMyDataProvider(FiscalClient client, Microsoft.Extensions.Logging.ILogger logger, GreeceFiscalProperties countryProperties, FiscalDataStorageProvider documentStorageProvider, string uniqueCashRegisterId, IDebugInfoWriter debugInfoWriter) : base(client, logger, countryProperties, documentStorageProvider, uniqueCashRegisterId, debugInfoWriter)
        {
        }

        /// <summary>
        /// The uid joins the VAT number, the local payment date as yyyy-MM-dd, a fixed "0", the
        /// invoice type, another fixed "0" and the document number. For example, VAT 123456789 and
        /// document 42 give "123456789-&lt;date&gt;-0-&lt;type&gt;-0-42". A negative GrossValue
        /// makes GetInvoiceTypeFromDocumentType pick the reversing type.
        /// </summary>
        public override ElectronicPaymentResponse Pay(ElectronicPayment paymentData)
        {
            string vatNumber = TrustedFiscalModuleGreece.GetVatNumber(Client.CompanyVatNumber);
            var request = new FetchPaymentSignature
            {
                Uid = $"{vatNumber}-{paymentData.PaymentDate.LocalDateTime:yyyy-MM-dd}-0-{GetInvoiceTypeFromDocumentType(paymentData.DocumentType, paymentData.GrossValue < 0)}-0-{paymentData.DocumentNumber}",
                NetValue = paymentData.NetValue,
                VatValue = paymentData.TaxValue,
                TotalValue = paymentData.GrossValue,
                PaymentAmount = paymentData.PaymentValue,
                Tid = paymentData.TerminalId,
                Acquirer = ClientConfiguration.Aquirer
            };
            var client = _GetRestClient();
            var restRequest = new RestRequest("v2/cashRegister/paymentSignature");
            var postInfo = Newtonsoft.Json.JsonConvert.SerializeObject(request);
            restRequest.AddJsonBody(request);

            var response = client.Execute<FetchPaymentSignatureResponse>(restRequest, Method.POST);
            // Success needs an HTTP success, a parsed body and a Status equal to SUCCESS in any
            // letter case. The returned PaymentAmount is copied from the input, not read from the
            // reply.
            if (response.IsSuccessful && response.Data != null && response.Data.Status.ToUpper() == "SUCCESS")
            {
                return new ElectronicPaymentResponse()
                {
                    ProviderSignatureMessage = response.Data.Message,
                    ProviderSignature = response.Data.Signature,
                    PaymentAmount = paymentData.PaymentValue
                };
            }
            else
            {
                // The reply content is not attached, so callers get only this generic message on
                // any failure.
                throw new InvalidOperationException("Error fetching payment signature.");
            }
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            // The conversion runs before any network call, so unresolved references or unmapped
            // payment types throw here and nothing is sent.
            var invoiceToSend = GetMyDataFromDocument(document, Client, FiscalStorageProvider.DocumentStorageProvider);
            var client = _GetRestClient();
            var restRequest = new RestRequest("v2/invoices/sendData");

            DefaultContractResolver contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };
            // This camelCase, indented string feeds only the debug record. The request body is
            // added separately as the object itself.
            var invoiceJson = JsonConvert.SerializeObject(invoiceToSend, new JsonSerializerSettings()
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            });
            // Request and response are both written under the document's DocumentGuid, so each
            // send leaves a matching pair.
            DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), invoiceJson, DebugInfoTypes.Request);

            restRequest.AddJsonBody(invoiceToSend);
            var restResponse = client.Execute<InvoiceResponse>(restRequest, Method.POST);
            DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), restResponse.Content, DebugInfoTypes.Response);
            // Cleanup runs after every send, whether or not the call succeeded.
            DebugInfoWriter.ClearDebugInfo(15);

            if (restResponse.IsSuccessful)
            {
                if (restResponse?.Data?.Response != null)
                {
                    // Exactly one response entry is accepted. An empty list or several entries
                    // fall through to the error path below.
                    if (restResponse.Data?.Response.Count == 1 && restResponse.Data?.Response?[0] is InvoiceResponseDetails details)
                    {
                        if (details.StatusCode.ToUpper() == "SUCCESS")
                        {
                            // The QR value is a search link that ends in the invoice uid returned
                            // by the service.
                            string qrCode = $"https://www.primer.gr/mydatasearch/{details.InvoiceUid}";
                            var printingFields = GetDocumentPrintingFields(details);

                            // Tax positions are recomputed from the document using
                            // CountryProperties.NetValuePositionCalculation. They go to the base
                            // builder together with the mark, uid, authentication code and
                            // printing fields.
                            return _getFiscalResponse(details.InvoiceMark, document.GetTaxPositions(true, null, CountryProperties.NetValuePositionCalculation).ToList(), qrCode, details.InvoiceUid, details.AuthenticationCode, printingFields);
                        }
                    }
                }
            }
            // Reached for HTTP failures, missing data, an unexpected number of entries and a
            // status other than SUCCESS. The raw body is logged before the exception is thrown.
            Logger.LogCritical($"Error '{restResponse.Content}' sending data to e-invoice portal.");
            throw new InvalidOperationException("Error sending data to e-invoice portal.");
        }

        /// <summary>
        /// Returns three entries in a fixed insertion order: the mark, the authentication code and
        /// the uid, each under its printed label. The keys are distinct constants, so Add cannot
        /// hit a duplicate.
        /// </summary>
        private Dictionary<string, string> GetDocumentPrintingFields(InvoiceResponseDetails details)
        {
            Dictionary<string, string> printingFields = new Dictionary<string, string>();
            printingFields.Add("MARK", details.InvoiceMark);
            printingFields.Add("Σ/Α", details.AuthenticationCode);
            printingFields.Add("Μοναδικός Κωδικός", details.InvoiceUid);
            return printingFields;
        }

        /// <summary>
        /// Uses the base overload with the address chosen by the client's test flag.
        /// </summary>
        private RestClient _GetRestClient()
        {
            return _GetRestClient(Client.TestClient ? PrimerTestUrl : PrimerLiveUrl);
        }

        /// <summary>
        /// Builds a new client on each call, with basic authentication and a Newtonsoft serializer
        /// using camelCase property names and indented output.
        /// </summary>
        public static RestClient GetRestClient(bool isTest, string username, string password)
        {
            var client = new RestClient(isTest ? PrimerTestUrl : PrimerLiveUrl);
            client.Authenticator = new HttpBasicAuthenticator(username, password);
            DefaultContractResolver contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };
            client.UseNewtonsoftJson(new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            });
            return client;
        }

        /// <summary>
        /// Builds a single-invoice transport object from the document. It throws
        /// KeyNotFoundException when a fiscal reference has no stored response, and
        /// NotImplementedException for payment types missing from
        /// GreeceValidation.PaymentTypeDictionary.
        /// </summary>
        internal static InvoiceTransportObject GetMyDataFromDocument(Document document, FiscalClient fiscalClient, IDocumentStorageProvider documentStorageProvider)
        {
            int valueMultiplier = 1;

            var clientConfig = fiscalClient.FiscalModulImplementationConfiguration as ClientConfigurationGreece;
            // The sign of the total gross amount sets the sign for every line and payment. For
            // example, a gross total of -12.40 gives -1, so a position with net 10.00 is sent as
            // -10.00.
            if (document.GetTotalGrossAmount() < 0)
            {
                valueMultiplier = -1;
            }

            Invoice invoice = new Invoice()
            {
                Issuer = new Issuer()
                {
                    VatNumber = TrustedFiscalModuleGreece.GetVatNumber(fiscalClient.CompanyVatNumber),
                    Branch = fiscalClient.StoreNumber
                }
            };
            // A counterpart is added only for business partners, and its branch is always "0". The
            // country comes from GetIsoAlpha2Code with "GR" as the second argument.
            if (document.Partner is { PartnerType: PartnerType.BusinessPartner } partner)
            {
                CounterPart counterpart = new CounterPart();
                counterpart.VatNumber = document.Partner.VatNumber;
                counterpart.Name = document.Partner.Caption;
                counterpart.Address = new Address()
                {
                    City = document.Partner.City,
                    Street = document.Partner.Street,
                    Number = document.Partner.StreetNumber,
                    PostalCode = document.Partner.PostalCode
                };
                counterpart.Branch = "0";
                counterpart.Country = NorleZo.Common.Globalization.CultureInfo.GetIsoAlpha2Code(document.Partner.CountryCode, "GR");
                invoice.CounterPart = counterpart;
            }

            // Collects the document-level reference and every position reference, each only when
            // its type is Fiscalisation.
            List<DocumentReference> refs = new List<DocumentReference>();
            if (document.DocumentReference != null && document.DocumentReference.ReferenceType == ReferenceType.Fiscalisation)
            {
                refs.Add(document.DocumentReference);
            }
            foreach (DocumentPositionReference reference in document.Positions.Where(w => w.PositionReference != null && w.PositionReference.ReferenceType == ReferenceType.Fiscalisation).Select(p => p.PositionReference))
            {
                refs.Add(reference);
            }

            List<string> refsSig = new List<string>();
            foreach (DocumentReference reference in refs)
            {
                // Each reference must already have a stored response. Its Signature becomes one
                // connected mark, and a missing response aborts the whole conversion.
                var fiscalResponse = documentStorageProvider.GetDocumentResponse(reference);
                if (fiscalResponse != null)
                {
                    refsSig.Add(fiscalResponse.Signature);
                }
                else
                {
                    throw new System.Collections.Generic.KeyNotFoundException($"Document reference cannot be resolved (must be of this terminal).");
                }
            }

            // When no marks were collected, MultipleConnectedMarks is set to null instead of an
            // empty list.
            invoice.InvoiceHeader = new InvoiceHeader()
            {
                Series = "0",
                Aa = document.DocumentNumber,
                IssueDate = document.BookDate.ToString("yyyy-MM-dd"),
                InvoiceType = GetInvoiceTypeFromDocumentType(document.DocumentType, document.GetTotalGrossAmount() < 0),
                Currency = "EUR",
                MultipleConnectedMarks = refsSig.Count > 0 ? refsSig : null
            };

            int counter = 1; // The document specification says one-based must be set.

            invoice.InvoiceDetails = document.GetItemAndBookingPositions().SelectMany(s =>
            {
                // Items are split into sub-item lines when they have at least one sub-item and
                // UseSubItemVatCalculation is not false. All other positions produce exactly one
                // line.
                if (s.Type == DocumentPositionType.Item &&
                    (s as DocumentPositionItem)?.UseSubItemVatCalculation != false &&
                    (s as DocumentPositionItem)?.SubItems != null && (s as DocumentPositionItem)?.SubItems.Count != 0)
                {
                    // Sub-item lines use the numeric value of VatIdentification and carry no
                    // IncomeClassification, so they add nothing to the summary's classification
                    // totals.
                    return (s as DocumentPositionItem).SubItems.Select(sub => new InvoiceDetails
                    {
                        LineNumber = counter++,
                        Quantity = sub.Quantity * valueMultiplier,
                        MeasurementUnit = sub.BusinessTransactionType != BusinessTransactionType.Tip ? 1 : null,
                        NetValue = Math.Round(sub.NetValue, 2) * valueMultiplier,
                        VatCategory = sub.BusinessTransactionType != BusinessTransactionType.Tip ? ((int)sub.VatIdentification).ToString() : "8",
                        VatExemptionCategory = GetVatExemptionCategory(sub.BusinessTransactionType, sub.VatIdentification),
                        Name = sub.ItemCaption,
                        Code = sub.ItemId,
                        VatAmount = Math.Round(sub.GrossValue - sub.NetValue, 2) * valueMultiplier,
                        RecType = sub.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher ? 6 : null
                    });
                }
                else
                {
                    return new[]
                    {
                        new InvoiceDetails
                        {
                            // Bookings leave Quantity null because the item cast fails. Name and
                            // Code fall back from the item fields to the booking's Caption and
                            // Identifier.
                            LineNumber = counter++,
                            Quantity = (s as DocumentPositionItem)?.Quantity * valueMultiplier,
                            MeasurementUnit = s.BusinessTransactionType != BusinessTransactionType.Tip ? 1 : null,
                            NetValue = Math.Round(((IVatPosition)s).NetValue, 2) * valueMultiplier,
                            VatCategory = s.BusinessTransactionType != BusinessTransactionType.Tip ? ((IVatPosition)s).VatIdentification.ToString() : "8",
                            VatExemptionCategory = GetVatExemptionCategory(s.BusinessTransactionType, ((IVatPosition)s).VatIdentification),
                            Name = (s as DocumentPositionItem)?.ItemCaption ?? (s as DocumentPositionBooking)?.Caption,
                            Code = (s as DocumentPositionItem)?.ItemId ?? (s as DocumentPositionBooking)?.Identifier,
                            VatAmount = Math.Round(((IVatPosition)s).GrossValue - ((IVatPosition)s).NetValue, 2) * valueMultiplier,
                            RecType = s.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher ? 6 : null,
                            IncomeClassification = GetIncomeClassificationForPosition(s, valueMultiplier)
                        }
                    };
                }
            }).ToList();

            // Totals are summed from the already rounded line values, so the summary matches the
            // lines. For example, lines with net 10.00 / VAT 2.40 and net 5.00 / VAT 0.65 give
            // 15.00, 3.05 and 18.05. Classifications are grouped by "category|type". An empty type
            // part becomes null, so "A|" and "A|" with a null type merge into one entry.
            invoice.InvoiceSummary = new InvoiceSummary()
            {
                TotalNetValue = Math.Round(invoice.InvoiceDetails.Sum(x => x.NetValue), 2),
                TotalVatAmount = Math.Round(invoice.InvoiceDetails.Sum(x => x.VatAmount), 2),
                TotalGrossValue = Math.Round(invoice.InvoiceDetails.Sum(x => x.NetValue + x.VatAmount), 2),
                IncomeClassification = invoice.InvoiceDetails.Where(w => w.IncomeClassification != null).SelectMany(s => s.IncomeClassification).GroupBy(f => f.ClassificationCategory + "|" + f.ClassificationType).Select(g => new IncomeClassification()
                {
                    ClassificationCategory = g.Key.Split('|')[0],
                    ClassificationType = string.IsNullOrEmpty(g.Key.Split('|')[1]) ? null : g.Key.Split('|')[1],
                    Amount = Math.Round(g.Sum(s => s.Amount), 2)
                }).ToList()
            };

            // Each payment needs a PaymentType, and card payments also need CardData, whose fields
            // are read directly. Card amounts use the invariant culture, which keeps the dot
            // decimal separator regardless of the thread culture. The card TransactionDate falls
            // back to the document's BookDate.
            invoice.PaymentMethods = new PaymentDetails()
            {
                PaymentMethodDetails = document.Payments.Select(s => new PaymentDetailsObject()
                {
                    Type = GreeceValidation.PaymentTypeDictionary.ContainsKey(s.PaymentType!.Value) ? GreeceValidation.PaymentTypeDictionary[s.PaymentType!.Value] : throw new NotImplementedException("Payment type not implemented."),
                    Amount = Math.Round(s.Amount, 2) * valueMultiplier,
                    TransactionDate = document.BookDate.ToString("yyyy-MM-dd"),
                    ProviderTransactionId = s.CardData?.ProviderTransactionId,
                    Tid = s.CardData?.TerminalId,
                    ProvidersSignature = s.PaymentType!.Value.In(PaymentType.CreditCard, PaymentType.EcCard) ? new PaymentProviderSignature()
                    {
                        Signature = s.CardData?.ProviderSignature,
                        SigningAuthor = "MyData_V1_21012021"
                    } : null,
                    TransactionDetails = s.PaymentType!.Value.In(PaymentType.CreditCard, PaymentType.EcCard) ? new TransactionDetails()
                    {
                        TransactionId = s.CardData!.TransactionId,
                        MerchantId = s.CardData.MerchantId,
                        TerminalId = s.CardData.TerminalId,
                        FinalCode = "0",
                        TransactionDate = (s.CardData.TransactionDate ?? document.BookDate).ToString("dd-MM-yyyy HH:mm:ss"),
                        CardType = s.CardData.CardType,
                        TipAmountString = "0.00",
                        AmountTotalString = Math.Round(s.Amount * valueMultiplier, 2).ToString(CultureInfo.InvariantCulture),
                        Rnn = "",
                        AuthorizationCode = s.CardData.AuthorizationCode,
                        TransactionNumber = s.CardData.TransactionNumber,
                        IsEuronet = "false",
                    } : null
                }).ToList()
            };

            // Only the hour and minute of BookDate are sent here; the header carries the date.
            invoice.Extra = new InvoiceExtra()
            {
                SendEmail = false,
                ShowOptionalFields = false,
                Time = document.BookDate.ToString("HH:mm")
            };

            // When the configuration is not a ClientConfigurationGreece, clientConfig is null and
            // the template id falls back to 3.
            return new InvoiceTransportObject()
            {
                TemplateId = clientConfig?.TemplateId ?? 3,
                Invoice = new List<Invoice>() { invoice }
            };
        }
    }
}
