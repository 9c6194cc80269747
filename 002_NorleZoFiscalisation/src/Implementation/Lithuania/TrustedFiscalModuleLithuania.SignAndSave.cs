/*
 * Signs documents for the Lithuanian trusted fiscal module through a security module proxy and
 * queues the signed result for the authority. _ConvertAndSignAndSaveAsFiscalFile picks receipt
 * signing, Z-report signing or non-fiscal signing by document type. It then wraps the signed
 * document and its type as JSON and enqueues it under the document's GUID before returning the
 * fiscal response. Non-fiscal signing reads the module's settings and counters, builds the
 * document, sends its hash with zero amounts and copies the returned signature back into the
 * header. Smaller helpers read audit entries since the last closing, convert amounts to cents,
 * group document codes and read a production flag from the module's custom memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ClearScript.V8;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using Document = NorleZo.Fiscalisation.Model.Document.Document;

namespace  NorleZo.Fiscalisation.Implementation.Lithuania
{
    public sealed partial class TrustedFiscalModuleLithuania :
            TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>,
            IDisposable
    {
        static V8ScriptEngine _v8ScriptEngine;

        /// <summary>
        /// Maps nine item classifications to fixed special-goods code strings; a classification
        /// that is not listed has no code in this table.
        /// </summary>
        private static readonly Dictionary<ItemTypeClassification, string> _iekaSpecialGoodMap =
            new Dictionary<ItemTypeClassification, string>()
        {
          { ItemTypeClassification.Lottery, "AG" },
          { ItemTypeClassification.CivilAviationFuel, "B1" },
          { ItemTypeClassification.CivilAviationMilitaryFuel, "B2" },
          { ItemTypeClassification.DieselFuel, "D1" },
          { ItemTypeClassification.AgriculturalDieselFuel, "D2" },
          { ItemTypeClassification.HeatingFuel, "Dz" },
          { ItemTypeClassification.AviationGasoline, "GD" },
          { ItemTypeClassification.LPG, "LPG" },

          { ItemTypeClassification.CigarettesAndTabacComposition, "CT" },
        };

        /// <summary>
        /// Signs a document as non-fiscal and returns the built document, the response for the
        /// caller and the item type produced by GetNonFiscalDocument. With cancelDocument set, the
        /// cancellation variant is built and used for the printed fields.
        /// </summary>
        private (object IekaDocument, FiscalResponse FiscalResponse, IEkaItemType? ItemType) _ConvertAndSignNonFiscalDocument(Document document, bool cancelDocument = false)
        {
            #region Get security module parameters value!

            // All security module calls in this method share this one proxy, so the document info,
            // settings, signing and counters read below come from the same module.
            var smMethodCallProxy = _iEkaUtilityService.GetSecurityModuleProxy();

            var documentInfoFiscal = smMethodCallProxy.GetSmDocumentInfo(IekaDocumentType.NonFiscalDocument);

            _logger.LogInformation($"documentInfoFiscal (non-fiscal): {documentInfoFiscal}");

            SmResponse<GetSettingsAnswerData> getSettingsAnswer = smMethodCallProxy.GetSettings();

            #endregion

            // The document is built before signing because its number, date-time and hash are what
            // the signing request sends.
            var (becDocument, itemType) = GetNonFiscalDocument(document, documentInfoFiscal, ClientConfiguration.LithuaniaTerminalParameter.AddressId.ToString(), ClientConfiguration, cancelDocument);

            uint smIdentificationNr;
            // A non-fiscal document carries no sums, so all three amounts are sent as zero. If the
            // module's identification number is not a valid uint, an InvalidCastException is
            // thrown and nothing is signed.
            var requestParams = new SignDocumentRequestParams()
            {
                CashRegisterRegistrationNr = ClientConfiguration.CashRegisterRegistrationNo,
                SmIdentificationNr = !uint.TryParse(getSettingsAnswer.AnswerData.SmIdentificationNr, out smIdentificationNr)
                ? throw new InvalidCastException("Can't cast smidentificationNr to uint")
                : smIdentificationNr,
                GeneralDocumentNr = Convert.ToUInt32(becDocument.documentHeader.documentNumber),
                DocumentType = (byte)IekaDocumentType.NonFiscalDocument,
                DocumentDateTime = becDocument.documentHeader.documentDateTime,
                Hash = becDocument.documentHeader.documentHash,
                DocumentNr = Convert.ToUInt32(becDocument.documentHeader.specificDocumentTypeNumber.nonFiscalDocumentNumberInFiscalDay),
                PositiveAmount = 0,
                VatPositiveAmount = 0,
                NegativeAmount = 0
            };

            // The prefix is stripped case-insensitively before parsing, so "LT123456789" becomes
            // 123456789. Every "lt" in the string is removed, not only a leading one. If the
            // remaining text is not a number, OwnerVatId keeps its default and signing still goes
            // ahead.
            if (!string.IsNullOrEmpty(FiscalClient.CompanyVatNumber) && ulong.TryParse(FiscalClient.CompanyVatNumber.ToLowerInvariant().Replace("lt", ""), out ulong ownerVatId))
            {
                requestParams.OwnerVatId = ownerVatId;
            }

            SmResponse<SignDocumentAnswerData> signDocumentAnswerData = smMethodCallProxy.SignDocument(requestParams);

            // This runs before the signature is used, so an error reported by the module is
            // checked and logged before the header is filled.
            _iEkaUtilityService.CheckAndLogStickError(signDocumentAnswerData.AnswerData.Error, "Signing of receipt failed");

            // The signature and crypto info block from the module are written into the built
            // document, so the queued JSON holds the signed form.
            becDocument.documentHeader.documentSignature = signDocumentAnswerData.AnswerData.Signature;
            becDocument.documentHeader.documentInfoBlockCrypto = signDocumentAnswerData.AnswerData.InfoBlock;
            // The code the module returns is not stored in the header. It reaches the caller only
            // through the response, in both raw and grouped form.
            becDocument.documentHeader.documentCode = null;

            // Outside the reprint branch, fiscalDocNr and the tax-change and closing values stay
            // null, and they are passed that way into the response.
            int? fiscalDocNr = null;
            var nonfiscalDocNr = smMethodCallProxy.GetParamValue<int>(ParamIdCode.DayNonFiscalDocNr);
            var customerPrintedFields = PopulatePrintingFields(document, null, null, cancelDocument);
            var documentCodeFormatted = _FormatDocumentCode(signDocumentAnswerData.AnswerData.DocumentCode);
            FiscalDayDocument fiscalDayDocument = null;
            LtResponseValues ltResponseValues = null;
            string taxChangeNumber = null;
            DateTime? dateOfChange = null;
            DateTimeOffset? lastClosingDateTime = null;

            // Only a reprint of a fiscal record needs the fiscal-day data, the tax-change details,
            // the last closing time and the fiscal document counter. These are read here after
            // signing.
            if (document.DocumentType == DocumentType.FiscalRecordReprint)
            {
                ltResponseValues = GetResponseParams(documentInfoFiscal, document);

                fiscalDayDocument = CreateFiscalDayDocument(FiscalClient, ClientConfiguration, document, documentInfoFiscal, ltResponseValues.DayCanceledReceiptsDocumentsQuantity, ltResponseValues.DayCanceledReceiptsDocumentsAmount, this.TrustedFiscalModule, _logger);

                taxChangeNumber = fiscalDayDocument.fiscalDay.fiscalDayTaxData.taxChangeNumber;
                dateOfChange = fiscalDayDocument.fiscalDay.fiscalDayTaxData.lastTaxChangeDateTime;
                lastClosingDateTime = TrustedFiscalModule.GetLastClosingDateTime();
                fiscalDocNr = smMethodCallProxy.GetParamValue<int>(ParamIdCode.DayFiscalDocNr);
            }

            return (
                IekaDocument: becDocument,
                FiscalResponse: FiscalResponseLithuania.GetFiscalResponseLithuania(
                                                    becDocument.documentHeader.documentNumber,
                                                    null,
                                                    0,
                                                    Convert.ToBase64String(signDocumentAnswerData.AnswerData.Signature),
                                                    ClientConfiguration.CashRegisterRegistrationNo,
                                                    customerPrintedFields,
                                                    string.Empty,
                                                    ClientConfiguration.SecurityModuleRegistrationNo,
                                                    signDocumentAnswerData.AnswerData.DocumentCode,
                                                    documentCodeFormatted,
                                                    string.Empty,
                                                    becDocument.documentHeader.specificDocumentTypeNumber.fiscalDayNumber,
                                                    becDocument.documentHeader.documentHash,
                                                    userMessage: "",
                                                    signDocumentAnswerData.AnswerData.SlipSignature,
                                                    fiscalDocNr,
                                                    nonfiscalDocNr,
                                                    null,
                                                    taxChangeNumber,
                                                    dateOfChange,
                                                    null,
                                                    lastClosingDateTime,
                                                    ltResponseValues),
                ItemType: itemType
                );
        }

        /// <returns>AuditLogEntries from last EOD till now</returns>
        private List<AuditLogEntry> GetAuditLogEntriesSinceLastEod(Document document, DateTimeOffset? lastClosingDateTime, LogEntryType logEntryType)
        {
            // With no previous closing, the search starts at DateTime.MinValue and so covers the
            // whole audit log up to the document's book date.
            DateTime searchFromDateTime = lastClosingDateTime.HasValue ? lastClosingDateTime.Value.DateTime : DateTime.MinValue;

            return TrustedFiscalModule.GetAuditLog(searchFromDateTime, document.BookDate.DateTime)
                .Where(c => c.LogEntryType.In(logEntryType)
                            && c.RecordDateTime > searchFromDateTime)
                .ToList();
        }

        /// <summary>
        /// Only this method enqueues data for the authority. Every branch signs first, so if
        /// signing throws, nothing is queued.
        /// </summary>
        private FiscalResponse _ConvertAndSignAndSaveAsFiscalFile(Document document, bool cancelDocument = false)
        {
            object becDocument;
            FiscalResponse fiscalResponse;
            IekaDocumentType documentType;
            IEkaItemType? itemType = null;

            // Because of operator precedence, the negative-value check applies only to
            // ServiceProvidedForClearing positions. All() also returns true when there are no
            // positions, so a receipt without business-transaction positions is signed as
            // non-fiscal.
            bool IsIncomeCreditNote(Document document) =>
            document.GetBusinessTransactionTypePositions().All(p =>
                p.BusinessTransactionType == BusinessTransactionType.Overpayment
                || p.BusinessTransactionType == BusinessTransactionType.WithdrawalForDirectConsumption
                || p.BusinessTransactionType == BusinessTransactionType.LoanRepayment
                || p.BusinessTransactionType == BusinessTransactionType.ServiceProvidedForClearing && p.GrossValue < 0);

            // Receipts and refunds go through fiscal receipt signing only when they are neither a
            // cancellation nor an income credit note.
            if (document.DocumentType == DocumentType.Receipt || document.DocumentType == DocumentType.Refund)
            {
                // A cancellation, or a document whose positions are all income credit-note types,
                // is signed as a non-fiscal document even if it is a receipt or refund. Only
                // ordinary sales go through receipt signing.
                if (!cancelDocument && !document.CancellationDocument && !IsIncomeCreditNote(document))
                {
                    (becDocument, fiscalResponse) = _ConvertAndSignReceipt(document, null, cancelDocument);
                    documentType = IekaDocumentType.FiscalDocument;
                }
                else
                {
                    (becDocument, fiscalResponse, itemType) = _ConvertAndSignNonFiscalDocument(document, cancelDocument);

                    documentType = IekaDocumentType.NonFiscalDocument;

                }
            }
            else if (document.DocumentType == DocumentType.ProformaInvoiceBeforeSale)
            {
                (becDocument, fiscalResponse, itemType) = _ConvertAndSignNonFiscalDocument(document, cancelDocument);

                documentType = IekaDocumentType.NonFiscalDocument;
            }
            else if (document.DocumentType == DocumentType.FiscalRecordReprint)
            {
                (becDocument, fiscalResponse, itemType) = _ConvertAndSignNonFiscalDocument(document, cancelDocument);
                documentType = IekaDocumentType.NonFiscalDocument;
            }
            else if (document.DocumentType == DocumentType.EndOfDay)
            {
                (becDocument, fiscalResponse) = _ConvertAndSignZReport(document, cancelDocument);
                documentType = IekaDocumentType.ZReport;
            }
            else //Other document types, not fiscal
            {
                (becDocument, fiscalResponse, itemType) = _ConvertAndSignNonFiscalDocument(document, cancelDocument);
                documentType = IekaDocumentType.NonFiscalDocument;
            }

            // The document type is stored next to the untyped document so the JSON payload records
            // which signing path produced it.
            var iekaDocument = new IekaAuthorityCommunicationTransferData()
            {
                IekaDocumentType = documentType,
                IekaItemType = itemType,
                IekaDocument = becDocument
            };

            var json = JsonConvert.SerializeObject(iekaDocument);

            var data = new AuthorityCommunicationTransferData(json);

            // The queue entry is keyed by the document's GUID, and the extra value returned
            // through the out parameter is discarded.
            _authorityCommunication.EnqueueDocument(document.DocumentGuid, data, out _);

            return fiscalResponse;
        }

        /// <summary>
        /// Returns the runtime type name of the value held in the object's "Item" property. The
        /// object must have such a property with a non-null value, or a NullReferenceException is
        /// thrown.
        /// </summary>
        private string _GetTypeStrFromIekaDocument(object iekaDocument)
        {
            var type = iekaDocument.GetType();
            // Get the property info for the Item property
            var itemProperty = type.GetProperty("Item");

            // Get the value of the Item property
            var itemValue = itemProperty.GetValue(iekaDocument);

            return itemValue.GetType().Name;
        }

        /// <summary>
        /// Converts a money amount into unsigned hundredths, ignoring the sign. For example,
        /// -12.345 becomes 1234.5, and the cast truncates it to 1234. A null amount gives 0. A
        /// result beyond uint range throws an OverflowException from the decimal conversion.
        /// </summary>
        private uint _ConvertStickDecimal(decimal? value)
        {
            if (value is null)
            {
                return 0;
            }
            return (uint)Math.Abs(value.Value * 100);
        }

        /// <summary>
        /// Splits the code into dash-separated groups of four, with a shorter final group. For
        /// example, a 10-character code gives (10+3)/4 = 3 groups: "ABCD-EFGH-IJ". Null or empty
        /// input is returned unchanged.
        /// </summary>
        private string _FormatDocumentCode(string documentCode)
        {
            if (string.IsNullOrEmpty(documentCode))
            {
                return documentCode;
            }

            return string.Join("-", Enumerable.Range(0, (documentCode.Length + 3) / 4)
                .Select(i => documentCode.Substring(i * 4, Math.Min(4, documentCode.Length - i * 4))));
        }

        private bool _GetIsStickProduction()
        {
            var securityModule = _iEkaUtilityService.GetSecurityModuleProxy();

            var memory = securityModule.GetCustomMemory();

            // A general failure, a missing value or an empty value all throw, so the method never
            // guesses the mode.
            if (memory.IsGeneralFailureResponse || memory.AnswerData?.Value == null || memory.AnswerData?.Value?.Length == 0)
            {
                throw new Exception("Cannot get memory data and determine is stick [production");
            }

            var data = System.Text.Encoding.ASCII.GetString(memory.AnswerData.Value)!;

            // Lines are split on "\n" only, so with "\r\n" line endings each value keeps a
            // trailing "\r" and will not match "on".
            var conf = data.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

            Dictionary<string, string> confDict = new Dictionary<string, string>();

            foreach (var line in conf)
            {
                var keyValue = line.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                // Because empty parts are removed, a line such as "a=b=c" has three parts and is
                // skipped, while "a==b" still gives a key and a value. A key that appears twice
                // makes Add throw an ArgumentException.
                if (keyValue.Length == 2)
                {
                    confDict.Add(keyValue[0], keyValue[1]);
                }
            }

            // Stick test contains a non-standard JSON file - therefore we don't read it via json parser to avoid parsing errors.
            if (confDict.ContainsKey("VMI") && confDict["VMI"] == "on")
            {
                return true;
            }

            return false;
        }
    }
}
