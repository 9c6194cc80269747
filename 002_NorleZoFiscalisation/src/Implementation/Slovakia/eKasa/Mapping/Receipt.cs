/*
 * Turns a sales document into a signed eKasa receipt-registration request, and provides the
 * software-id and cash-register-code helpers that the location request also uses.
 * GenerateEKasaReceiptXML builds the header and receipt data and maps positions to items, rounding
 * each item. It then subtracts tip and other payments, and applies 0.05 cash rounding when a cash
 * payment exists. Only after that does it compute the PKP signature and the OKP code, because both
 * read ReceiptType and Amount from the finished request. The cash rounding difference is returned
 * with the request, and CreateXML serializes the request afterwards.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Slovakia.eKasa;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;
using ServiceReference2;
using static NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping.Receipt;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping {

    public class Receipt {
        /// <summary>
        /// client supplies the software id and cash register code, while the company identifiers
        /// come from document.FiscalClient. fiscalDocumentNumber becomes ReceiptNumber and is part
        /// of the PKP string. certificate must carry an RSA private key.
        /// </summary>
        public static (RegisterReceiptRequest1, decimal cashRound) GenerateEKasaReceiptXML(Model.Document.Document document, FiscalClient client, ClientConfigurationSlovakia clientConfiguration, uint retryCount, uint fiscalDocumentNumber, X509Certificate2 certificate) {
            if (document == null) {
                throw new ArgumentNullException(nameof(document));
            }

            // Stays 0 unless cash rounding applies; it is then the rounded total minus the
            // unrounded total.
            decimal cashRound = 0;

            FiscalClient fiscalClient = document.FiscalClient;
            (CustomerIdTypeType? customerIdType, string customerId) = GetCustomerId(document);
            // A ParagonNumber that is not an unsigned integer leaves paragonNumber at 0 and the
            // Specified flag false, so XmlSerializer omits the element.
            bool paragonNumberSpecified = uint.TryParse(document.ParagonNumber, out uint paragonNumber);
            var testAndTraining = TrustedFiscalModuleSlovakia.IsTestAndTraining(document);
            var registerReceiptRequest1 = new RegisterReceiptRequest1() {
                RegisterReceiptRequest = new RegisterReceiptRequest() {
                    Header = new RegisterReceiptRequestHeaderCType() {
                        Uuid = document.DocumentGuid.ToString(),
                        RequestDate = DateTime.Now.TruncateMilliseconds(),
                        SendingCount = retryCount,
                        SwId = Shared.GetSwId(client),
                        Exception = false
                    },
                    ReceiptData = new ReceiptDataCType() {
                        Dic = fiscalClient.CompanyTaxNumber,
                        IcDph = fiscalClient.CompanyVatNumber,
                        Ico = fiscalClient.CompanyBusinessIdenticationNumber,
                        CashRegisterCode = Shared.GetCashRegisterCode(client),
                        ReceiptType = GetReceiptType(document),
                        InvoiceNumber = testAndTraining ? null : document.DocumentType == DocumentType.Invoice ? document?.ExternalDocumentNumber : null,
                        ReceiptNumber = fiscalDocumentNumber,
                        IssueDate = (document.ParagonDocument.GetValueOrDefault() ? document.ParagonIssueDate.Value : document.BookDate).TruncateMilliseconds(),
                        CreateDate = document.CreateDate.TruncateMilliseconds(),
                        Amount = 0.00M,
                        Paragon = document.ParagonDocument.GetValueOrDefault(),
                        ParagonNumber = paragonNumber,
                        ParagonNumberSpecified = paragonNumberSpecified,
                        CustomerId = customerId,
                        CustomerIdType = customerIdType.GetValueOrDefault(),
                        CustomerIdTypeSpecified = customerIdType != null
                    }
                }
            };

            // Invoices, zero sales settlements, and payment/deposit settlements with their
            // cancellations get no items and keep Amount at 0.00.
            if (document.DocumentType != DocumentType.Invoice && document.DocumentType != DocumentType.SalesSettlementZero && document.DocumentType != DocumentType.PaymentDepositSettlement && document.DocumentType != DocumentType.PaymentDepositSettlementCancellation) {
                decimal amount = 0.00m;
                // The Select lambda adds to amount as a side effect; ToArray runs it once per
                // position before amount is read below.
                registerReceiptRequest1.RegisterReceiptRequest.ReceiptData.Items = document.GetItemPositions().Select(position => {
                    var specialRegulation = GetSpecialRegulation(position);
                    // In test-and-training mode, price, quantity and VAT rate are all sent as
                    // zero, so the total is zero as well.
                    decimal itemAmount = testAndTraining ? 0.00m : EKasaRounding(position.GrossValue);
                    amount += itemAmount;
                    ItemCType itemCType = new ItemCType() {
                        Name = position.ItemCaption,
                        ItemType = GetItemType(position),
                        Quantity = testAndTraining ? 0.00m : position.Quantity,
                        VatRate = testAndTraining ? 0.00m : EKasaRounding(position.VatPercent),
                        Price = itemAmount,
                        ReferenceReceiptId = SlovakiaValidation.GetReferenceReceiptId(document, position),
                        SpecialRegulationSpecified = specialRegulation != null,
                        VoucherNumber = GetVoucherNumber(position)
                    };
                    if (specialRegulation != null) {
                        itemCType.SpecialRegulation = specialRegulation.Value;
                    }
                    return itemCType;
                }).ToArray();
                // Tips and other payments are each rounded and then subtracted from the item
                // total; e.g. items of 12.34 with a 2.00 tip leave 10.34.
                amount -= document.Payments.Where(payment => payment.PaymentType == PaymentType.TipsGratuity || payment.PaymentType == PaymentType.OtherPayments).Sum(payment => EKasaRounding(payment.Amount));

                // Rounding to 0.05 applies only when the document has at least one cash payment;
                // otherwise the amount stays at cent precision.
                if (document.Payments.Any(payment => payment.PaymentType == PaymentType.Cash)) {
                    // E.g. 10.34 / 0.05 = 206.8, which rounds to 207, and 207 × 0.05 = 10.35, so
                    // cashRound = +0.01.
                    var cashRounding = CashRounding(amount);
                    cashRound = cashRounding - amount;
                    amount = cashRounding;
                }

                registerReceiptRequest1.RegisterReceiptRequest.ReceiptData.Amount = amount;
            }

            var request = registerReceiptRequest1.RegisterReceiptRequest;
            // Signing happens only here, after Amount and ReceiptType are final, because both
            // values are part of the PKP string. Changing either of them afterwards would no
            // longer match the codes.
            request.ValidationCode = new ValidationCodeCType {
                PKP = new PKPCType {digest = PKPDigestType.SHA256, cipher = PKPCipherType.RSA2048, encoding = PKPEncodingType.base64, Text = [GeneratePKP(document, registerReceiptRequest1.RegisterReceiptRequest, fiscalDocumentNumber, certificate)]},
                OKP = new OKPCType {digest = OKPDigestType.SHA1, encoding = OKPEncodingType.base16, Text = [GenerateOKP(document, registerReceiptRequest1.RegisterReceiptRequest, fiscalDocumentNumber, certificate)]}
            };

            return (registerReceiptRequest1, cashRound);
        }

        /// <summary>
        /// Maps a position's business transaction type to the eKasa item type; a null position
        /// throws.
        /// </summary>
        private static ItemTypeType GetItemType(IBusinessTransactionTypePosition position) {
            if (position == null) {
                throw new ArgumentNullException(nameof(position));
            }

            switch (position.BusinessTransactionType) {
                // The guard clause matters because a Sales position that is not cancelled maps to K, while a
                // cancelled one falls through to V.
                case BusinessTransactionType.Sales when !position.CancellationPosition:
                    return ItemTypeType.K;

                case BusinessTransactionType.Sales:
                    return ItemTypeType.V;

                case BusinessTransactionType.Payment:
                    return ItemTypeType.VO;

                case BusinessTransactionType.Deposit:
                    return ItemTypeType.Z;

                case BusinessTransactionType.Booking:
                    return ItemTypeType.OZ;

                // Others transactions that are not TipsOtherPayments fall to the default K.
                case BusinessTransactionType.Others when position.Type == DocumentPositionType.TipsOtherPayments:
                    return ItemTypeType.VP;

                default:
                    return ItemTypeType.K;
            }
        }

        /// <summary>
        /// Gets the type of the receipt
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>ReceiptTypeType.</returns>
        private static ReceiptTypeType GetReceiptType(Model.Document.Document document) {
            if (document == null) {
                throw new ArgumentNullException(nameof(document));
            }

            // Test-and-training mode overrides the document type, so even types that would
            // otherwise throw return ND here.
            if (TrustedFiscalModuleSlovakia.IsTestAndTraining(document)) {
                return ReceiptTypeType.ND;
            }

            switch (document.DocumentType) {
                case DocumentType.Receipt: {
                        if (document.ParagonDocument.GetValueOrDefault()) {
                            return ReceiptTypeType.PP;
                        }
                        else {
                            return ReceiptTypeType.PD;
                        }
                    }
                // OnAccountReceipt, FiscalDay, OwnConsumption and any unlisted type throw
                // NotSupportedException, which stops request generation.
                case DocumentType.OnAccountReceipt:
                    throw new NotSupportedException($"not supported");

                case DocumentType.SalesSettlementZero: return ReceiptTypeType.VY;

                case DocumentType.PaymentDepositSettlement: return ReceiptTypeType.VK;

                case DocumentType.Invoice: return ReceiptTypeType.UF;

                case DocumentType.FiscalDay: {
                        throw new NotSupportedException($"not supported");
                    }

                // A settlement cancellation shares VY with the zero sales settlement.
                case DocumentType.PaymentDepositSettlementCancellation: return ReceiptTypeType.VY;

                case DocumentType.OwnConsumption: {
                        throw new NotSupportedException($"not supported");
                    }

                default:
                    throw new NotSupportedException($"not supported");
            }
        }

        /// <summary>
        /// Returns the customer id type and value, or (null, null) when no id is to be sent.
        /// </summary>
        private static (CustomerIdTypeType?, string) GetCustomerId(Model.Document.Document document) {
            if (document == null) {
                throw new ArgumentNullException(nameof(document));
            }

            if (document.Partner == null) {
                return (null, null);
            }

            // Test-and-training documents and the settlement document types never carry a customer
            // id, even when they have a partner.
            if (TrustedFiscalModuleSlovakia.IsTestAndTraining(document) || document.DocumentType == DocumentType.PaymentDepositSettlement || document.DocumentType == DocumentType.SalesSettlementZero || document.DocumentType == DocumentType.PaymentDepositSettlementCancellation) {
                return (null, null);
            }

            // A null IsBusiness counts as a private customer. Business partners are identified by
            // VAT number first, then by tax number, and then by business identification number
            // only when the identification type says so. If none of these is present, no id is
            // sent.
            if (document.Partner.IsBusiness.GetValueOrDefault()) {
                if (!string.IsNullOrEmpty(document.Partner.VatNumber)) {
                    return (CustomerIdTypeType.IC_DPH, document.Partner.VatNumber);
                }

                if (!string.IsNullOrEmpty(document.Partner.TaxNumber)) {
                    return (CustomerIdTypeType.DIC, document.Partner.TaxNumber);
                }

                if (document.Partner.IdentificationType == PartnerIdentificationType.BusinessIdentificationNumber &&
                    !string.IsNullOrEmpty(document.Partner.PartnerIdentification)) {
                    return (CustomerIdTypeType.ICO, document.Partner.PartnerIdentification);
                }

                return (null, null);
            }

            // Private customers are sent with type INE and the partner's Id as it stands.
            return (CustomerIdTypeType.INE, document.Partner.Id);
        }

        public static string GeneratePKP(Model.Document.Document document,RegisterReceiptRequest registerReceiptRequest, uint fiscalDocumentNumber, X509Certificate2 certificate) {
            // The PKP input joins, with "|", the company tax number, cash register code, receipt
            // type name, receipt number, creation time with UTC offset, and the invariant-culture
            // amount. A decimal keeps its scale, so 0.00M prints as "0.00", not "0".
            var pkpString = string.Join("|",
                document.FiscalClient.CompanyTaxNumber,
                registerReceiptRequest.ReceiptData.CashRegisterCode,
                registerReceiptRequest.ReceiptData.ReceiptType.ToString(),
                fiscalDocumentNumber,
                document.CreateDate.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                registerReceiptRequest.ReceiptData.Amount.ToString(CultureInfo.InvariantCulture));

            // The signature is RSA over SHA-256 with PKCS#1 v1.5 padding, returned as Base64; a
            // certificate without an RSA private key throws.
            using (RSA rsa = certificate.GetRSAPrivateKey() ?? throw new InvalidOperationException("Certificate does not have a private key."))
            {
                var pkpBytes = System.Text.Encoding.UTF8.GetBytes(pkpString);
                var signedBytes = rsa.SignData(pkpBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                return Convert.ToBase64String(signedBytes);
            }
        }

        public static string GenerateOKP(Model.Document.Document document, RegisterReceiptRequest registerReceiptRequest, uint fiscalDocumentNumber, X509Certificate2 certificate) {
            // PKCS#1 v1.5 signing is deterministic, so recomputing the PKP here yields the same
            // bytes that are embedded in the request.
            var pkp = GeneratePKP(document, registerReceiptRequest, fiscalDocumentNumber, certificate);
            var decodedPkp = Convert.FromBase64String(pkp);

            using (RSA publicKey = certificate.GetRSAPublicKey() ?? throw new InvalidOperationException("Certificate does not have a public key.")) {
                using (SHA1 sha1 = SHA1.Create()) {
                    // The OKP is the SHA-1 of the raw signature bytes, not of their Base64 text.
                    var hash = sha1.ComputeHash(decodedPkp);
                    var compactedString = BitConverter.ToString(hash)
                        .Replace("-", "")
                        .ToLowerInvariant();

                    // A 20-byte SHA-1 gives 40 lowercase hex characters, which are cut into five
                    // groups of eight and joined with hyphens.
                    var normalizedString = string.Join("-",
                        Enumerable.Range(0, 5)
                            .Select(i => compactedString.Substring(i * 8, 8)));

                    return normalizedString;
                }
            }
        }

        public static string CreateXML(RegisterReceiptRequest1 eKasaDocument) {
            XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
            // The empty prefix makes the schema namespace the default one, as in the location
            // request.
            nameSpace.Add("", "http://financnasprava.sk/ekasa/schema/v2");
            XmlSerializer serializer = new XmlSerializer(typeof(RegisterReceiptRequest1));
            using (var stringWriter = new StringWriter()) {
                serializer.Serialize(stringWriter, eKasaDocument, nameSpace);
                return stringWriter.ToString();
            }
        }

        internal static SpecialRegulationType? GetSpecialRegulation(DocumentPositionItem position) {
            var sendAsNegative = false;

            // sendAsNegative becomes true when the position's VatIdentification matches any
            // supported definition whose rate is exactly 0%.
            foreach (Vat vat in SlovakiaValidation.SupportedVatDefinitions) {
                if (position.VatIdentification == vat.VatIdentification &&
                    vat.VatPercent == 0.0m) {
                    sendAsNegative = true;
                }
            }

            // Only identifications 4 to 9 with a zero rate map to a special regulation. Any other
            // combination returns null, and the item's SpecialRegulationSpecified flag stays
            // false.
            if (sendAsNegative && position.VatIdentification == 4) {
                return SpecialRegulationType.PDP;
            }

            if (sendAsNegative && position.VatIdentification == 5) {
                return SpecialRegulationType.OOD;
            }

            if (sendAsNegative && position.VatIdentification == 6) {
                return SpecialRegulationType.CK;
            }

            if (sendAsNegative && position.VatIdentification == 7) {
                return SpecialRegulationType.PT;
            }

            if (sendAsNegative && position.VatIdentification == 8) {
                return SpecialRegulationType.UD;
            }

            if (sendAsNegative && position.VatIdentification == 9) {
                return SpecialRegulationType.ZPS;
            }

            return null;
        }

        private static string GetVoucherNumber(IBusinessTransactionTypePosition position) {
            string voucherId = null;

            // Only booking positions carry a voucher number; all other positions send null.
            if (position is DocumentPositionBooking documentPositionBooking) {
                voucherId = documentPositionBooking.GetVoucherId();
            }

            return voucherId;
        }

        /// <summary>
        /// Rounds specified amount - no matter if it is positive or negative amount, so it is more than obvious what we got as a result
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <returns>Rounded amount</returns>
        internal static decimal EKasaRounding(decimal amount) {
            // Midpoints round away from zero in both directions, e.g. 2.345 becomes 2.35 and
            // -2.345 becomes -2.35.
            return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Rounds the amount of total items and payments which contains cash payment - as Fiscal Module is unable to rounde these amounts
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <returns>Rounded amount</returns>
        internal static decimal CashRounding(decimal amount) {
            decimal baseAmount = 0.05m;
            // For two-decimal amounts, as passed from GenerateEKasaReceiptXML, amount / 0.05 has a
            // fractional part that is a multiple of 0.2, so the ToEven midpoint case never arises.
            // E.g. 10.12 gives 202.4, which rounds to 202, giving 10.10.
            return Math.Round((amount / baseAmount), MidpointRounding.ToEven) * baseAmount;
        }
    }

    internal class Shared {
        internal static string GetSwId(FiscalClient fiscalClient) {
            // Five parts (brand, software company, a fixed literal, version and a second fixed
            // literal) are joined with "|"; a null part contributes an empty string.
            var parts = new List<String> {
                fiscalClient?.CashRegister?.Software?.Brand,
                fiscalClient?.CashRegister.Software.SoftwareCompany,
                "Swissbit WORM",
                fiscalClient?.CashRegister.Software.Version,
                "246"
            };

            var combinedParts = string.Join("|", parts);
            var partsBytes = Encoding.UTF8.GetBytes(combinedParts);

            // The id is the SHA-1 of the UTF-8 joined text as 40 lowercase hex characters, so any
            // change in brand, company or version yields a different SwId.
            using (var sha1 = SHA1.Create()) {
                var hashBytes = sha1.ComputeHash(partsBytes);
                var sb = new StringBuilder();
                foreach (var b in hashBytes) {
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }

        internal static string GetCashRegisterCode(FiscalClient client) {
            // Reads the DkpCode client parameter, passing null as the fallback value.
            return client.GetParameter("DkpCode", null);
        }
    }
}
