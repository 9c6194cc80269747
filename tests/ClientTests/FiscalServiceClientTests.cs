/*
 * Runs the fiscalisation client against a live service and checks what the client library gives
 * back. Clients are created and listed, and a receipt built by NewReceipt is stored and read back
 * by guid and by its document id. The tests also read country properties and the audit log,
 * compare QR code output with a direct HTTP call, look up a VAT rate under a decimal-comma
 * culture, and check how unknown resources and error statuses surface. Every test shares one
 * ServiceFixture and therefore one service state. Each test makes its own receipts and clients
 * with fresh guids, and matches results by those guids instead of expecting an empty store.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using NorleZo.Common;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Norway;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.ClientTests
{
    /// <summary>
    /// The client library (010, on 009's model) against the running service: the client, a receipt stored and read back,
    /// validation and error statuses as the library reports them.
    /// </summary>
    public class FiscalServiceClientTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// xUnit creates a single instance for the whole class and passes it to every test's
        /// constructor, so data stored by one test stays visible to the others.
        /// </summary>
        private readonly ServiceFixture _service;

        public FiscalServiceClientTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Calls CreateDocument before the receipt's fields are set, because the Document is built
        /// from what that call returns. The one position is self-consistent (net 2.92 plus tax 0.58
        /// gives gross 3.5) and is paid by one cash payment of 3.5, which ValidateDocument is
        /// expected to accept without errors.
        /// </summary>
        private Document NewReceipt(Guid clientId)
        {
            // The transaction is started by CreateDocument; its start time goes into the document.
            var receipt = new Document(_service.Client.CreateDocument(clientId, DocumentType.Receipt))
            {
                UniqueClientId = clientId,
                DocumentGuid = Guid.NewGuid(),
                DocumentType = DocumentType.Receipt,
                DocumentNumber = "1",
                CreateDate = DateTime.Now,
                BookDate = DateTime.Now,
                User = new User { Id = "1", Caption = "Cashier" }
            };
            // The id is "R-" and the first 8 hex digits of the guid in N format. A guid starting
            // 1a2b3c4d gives "R-1a2b3c4d", so receipts from repeated calls get different ids.
            receipt.DocumentId = "R-" + receipt.DocumentGuid.ToString("N").Substring(0, 8);
            receipt.Positions.Add(new DocumentPositionItem
            {
                ItemId = "4711", ItemCaption = "Kaffee", Quantity = 1, QuantityUnit = new QuantityUnit { Id = "Stk" },
                VatIdentification = 1, VatPercent = 20, NetValue = 2.92m, TaxValue = 0.58m, GrossValue = 3.5m,
                BaseNetValue = 2.92m, BaseTaxValue = 0.58m, BaseGrossValue = 3.5m, BusinessTransactionType = BusinessTransactionType.Revenue
            });
            receipt.Payments.Add(new DocumentPayment { Amount = 3.5m, PaymentType = PaymentType.Cash, Caption = "Bar", CurrencyIsoCode = "EUR" });
            return receipt;
        }

        [Fact]
        public void TheCreatedClientIsListedAndReadBack()
        {
            // Checked with Contains rather than Single, because the list also holds the clients
            // that other tests create.
            Assert.Contains(_service.Client.GetClients(), c => c.UniqueClientId == _service.ClientId);

            var client = _service.Client.GetClient(_service.ClientId);
            Assert.Equal(FiscalCountry.NoFiscalisation, client.FiscalCountry);
            Assert.Equal("Client tests", client.CompanyName);
            Assert.Equal(CompanyIdentification.IdentificationType.VatNumber, client.CompanyIdentification.Single().Type);
        }

        [Fact]
        public void AReceiptIsStoredAndReadBack()
        {
            var receipt = NewReceipt(_service.ClientId);
            Assert.Empty(_service.Client.ValidateDocument(receipt));

            var response = _service.Client.StoreDocument(receipt);
            Assert.Equal(FiscalCountry.NoFiscalisation, response.FiscalCountry);
            // The service is expected to compose the register id as the fixture's store number, a
            // hyphen, then its terminal number.
            Assert.Equal(ServiceFixture.StoreNumber + "-" + ServiceFixture.TerminalNumber, response.CashRegisterId);

            Assert.True(_service.Client.DocumentExists(_service.ClientId, receipt.DocumentGuid));
            var stored = _service.Client.GetDocument(_service.ClientId, receipt.DocumentGuid);
            Assert.Equal(DocumentType.Receipt, stored.DocumentType);
            Assert.Equal(receipt.DocumentId, stored.DocumentId);
            var item = Assert.IsType<DocumentPositionItem>(stored.Positions.Single());
            Assert.Equal("4711", item.ItemId);
            Assert.Equal(3.5m, item.GrossValue);
            Assert.Equal(PaymentType.Cash, stored.Payments.Single().PaymentType);
            Assert.Equal(response.CashRegisterId, _service.Client.GetDocumentResponse(_service.ClientId, receipt.DocumentGuid).CashRegisterId);
            // Reading by DocumentId must find this receipt and no other, which the guid-derived id
            // from NewReceipt makes likely.
            Assert.Equal(receipt.DocumentGuid, _service.Client.GetDocument(_service.ClientId, receipt.DocumentId).DocumentGuid);
        }

        [Fact]
        public void TheServersCountryPropertiesAndAuditLogAreRead()
        {
            // the server writes the names of its whole enums ("[3] = Bill", "positiveSale"): the client model reads them
            var properties = _service.Client.GetFiscalCountryProperties(_service.ClientId);
            Assert.Equal(FiscalCountry.NoFiscalisation, properties.FiscalCountry);
            Assert.Contains(DocumentType.Bill, properties.NotSupportedDocumentTypes);

            var receipt = NewReceipt(_service.ClientId);
            _service.Client.StoreDocument(receipt);
            // The audit log is shared with the other tests, so the entry is found by this
            // receipt's guid and its PositiveSale type.
            Assert.Contains(_service.Client.GetAuditLog(_service.ClientId), e => e.LogEntryType == LogEntryType.PositiveSale && e.DocumentGuid == receipt.DocumentGuid);
        }

        [Fact]
        public void TheServersCountryPropertiesCarryTheirPlatformsAndDecimalPlaces()
        {
            var properties = _service.Client.GetFiscalCountryProperties(FiscalCountry.Germany);
            Assert.NotEmpty(properties.SupportedPlatformTypes);
            Assert.NotEmpty(properties.CompanyIdentification);
            // Only the Germany properties are read here. Two decimal places are what this test
            // expects for euro amounts.
            Assert.Equal(2, properties.AmountDecimalPlaces);
        }

        [Fact]
        public void AGermanClientsStatusIsRead()
        {
            var address = new Address { Street = "Hauptstraße", StreetNumber = "1", PostalCode = "10115", City = "Berlin", CountryCode = "DEU" };
            // TerminalNumber "2" keeps this register apart from the fixture's own terminal in the
            // same store. The TestTse driver lets the client be initialised without a hardware
            // security device.
            var client = new FiscalClient
            {
                UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.Germany, TestClient = true, CompanyName = "Client tests",
                CompanyAddress = address, StoreAddress = address, StoreName = "Filiale", StoreNumber = ServiceFixture.StoreNumber, TerminalNumber = "2",
                CompanyIdentification = new[] { new CompanyIdentification { Type = CompanyIdentification.IdentificationType.TaxNumber, Identification = "1123456789" } },
                CashRegister = new CashRegister { CurrencyIsoCode = "EUR", Brand = "NorleZo", Modelname = "Kasse 1" },
                FiscalModulImplementationConfiguration = new ClientConfigurationGermany { PrimaryTse = new TseConfiguration { TseDriver = TseDriver.TestTse } }
            };
            _service.Client.CreateClient(client);
            // The status is read only after InitializeClient has processed the start document that
            // GetStartDocument returns. The assertion then looks for a security device whose state
            // says documents were processed.
            _service.Client.InitializeClient(_service.Client.GetStartDocument(client.UniqueClientId));

            var status = _service.Client.GetClientStatus(client.UniqueClientId);
            Assert.Equal(FiscalCountry.Germany, status.FiscalCountry);
            Assert.Contains(status.SecurityDeviceStates, s => s.State == SecurityDeviceState.DocumentsProcessed);
        }

        [Fact]
        public void TheClientListIsReadWithANorwayClientInIt()
        {
            var address = new Address { Street = "Karl Johans gate", StreetNumber = "1", PostalCode = "0154", City = "Oslo", CountryCode = "NOR" };
            // Terminal "3" keeps this register apart from the German test's terminal "2" and the
            // fixture's own terminal.
            var client = new FiscalClient
            {
                UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.Norway, TestClient = true, CompanyName = "Client tests",
                CompanyAddress = address, StoreAddress = address, FiscalYearStartMonth = 1, StoreNumber = ServiceFixture.StoreNumber, TerminalNumber = "3",
                CashRegister = new CashRegister { CurrencyIsoCode = "NOK", Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" } },
                CompanyIdentification = new[] { new CompanyIdentification { Type = CompanyIdentification.IdentificationType.BusinessIdenticationNumber, Identification = "987654321" } },
                FiscalModulImplementationConfiguration = new ClientConfigurationNorway()
            };
            _service.Client.CreateClient(client);

            Assert.Equal(FiscalCountry.Norway, _service.Client.GetClients().Single(c => c.UniqueClientId == client.UniqueClientId).FiscalCountry);
        }

        [Fact]
        public void TheQrCodeOfDataWithAPlusIsTheServicesOfTheSameData()
        {
            // The data holds '+', '/' and '=', which have meaning in a query string. A '+' left
            // unescaped would be read as a space, so the client's result must match the service's
            // answer for the same data escaped by Uri.EscapeDataString.
            const string data = "V0;1-1;Kassenbeleg-V1;ecdsa-plain-SHA256;unixTime;MEUCIQD+x/y=;BKX+a/b==";
            using (var web = new WebClient())
            {
                var expected = web.DownloadString(new Uri(_service.Url, "transactions/getQrCodeBase64?size=3&data=" + Uri.EscapeDataString(data)));
                Assert.Equal(expected, _service.Client.GetQrCodeBase64(data));
            }
        }

        [Fact]
        public void AFractionalVatRateIsFoundUnderACultureWithADecimalComma()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 9.5 is written "9,5". The lookup must still find Slovenia's 9.5% rate,
            // expected as VAT identification 2 on today's date.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(2, _service.Client.GetVatIdentification("SVN", 9.5m, DateTime.Today));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave de-DE on a thread
                // that runs other tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Exposes the protected DoRequest so that a test can send a GET with its own extra query
        /// parameters.
        /// </summary>
        private sealed class QueryClient : GenericServiceClient
        {
            public QueryClient(string baseUrl) : base(baseUrl) { }
            public string Get(string url, params QueryParameter[] parameter) => DoRequest(url, "GET", null, parameter);
        }

        [Fact]
        public void QueryParametersAreAddedToAUrlThatHasAQuery()
        {
            var client = new QueryClient(_service.Url.ToString());
            // The URL already carries "?data=abc", so size=4 has to be appended with '&'. The
            // expected result is the same image that GetQrCodeBase64("abc", 4) produces.
            Assert.Equal(_service.Client.GetQrCodeBase64("abc", 4), client.Get("transactions/getQrCodeBase64?data=abc", new QueryParameter("size", "4")));
        }

        [Fact]
        public void AnUnknownDocumentOrClientIsReportedAbsent()
        {
            Assert.False(_service.Client.DocumentExists(_service.ClientId, Guid.NewGuid()));
            // Both calls are expected to report absence, false and null respectively, rather than
            // throw.
            Assert.Null(_service.Client.GetClient(Guid.NewGuid()));
        }

        [Fact]
        public void AnErrorStatusOfTheServiceSurfacesAsTheClientsException()
        {
            var receipt = NewReceipt(_service.ClientId);
            // A fresh client id makes the receipt belong to no client known to the service. The
            // test expects an HTTP 404 from the service, which the client raises as a WebException
            // that carries the HttpWebResponse.
            receipt.UniqueClientId = Guid.NewGuid();

            var ex = Assert.Throws<WebException>(() => _service.Client.StoreDocument(receipt));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
        }
    }
}
