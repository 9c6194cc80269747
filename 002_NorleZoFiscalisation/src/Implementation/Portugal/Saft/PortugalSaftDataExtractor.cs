/*
 * Collects Portuguese SAF-T data on top of the shared extractor. Each pushed stored document
 * updates a running earliest and latest book date and has its fiscal response's Portuguese fields
 * filled in from the document. When the header is built, those tracked dates, narrowed by the
 * daily or monthly extraction type, become the reported period, so it reflects only documents
 * pushed before HandleGeneralInfo runs; with no pushes it falls back to the requested range.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Portugal.Saft
{
    public class PortugalSaftDataExtractor : BaseSaftDataExtractor
    {
        /// <summary>
        /// Set once in the constructor and non-null afterwards; it supplies the header settings and
        /// the cash VAT flag that the document type mapper reads.
        /// </summary>
        private readonly ClientConfigurationPortugal _clientConfiguration;

        /// <summary>
        /// Sentinels: MaxValue and MinValue mean no document was pushed yet, which GetBeginDate and
        /// GetEndDate test for. Starting at the extremes lets the first pushed date replace both.
        /// </summary>
        private DateTimeOffset _minDocDate = DateTimeOffset.MaxValue;
        private DateTimeOffset _maxDocDate = DateTimeOffset.MinValue;

        public PortugalSaftDataExtractor(FiscalClient fiscalClient, string userId, bool isInCloud, bool exportRawData, string certificatePem, DateTime fromDate, DateTime toDate, SaftDataExtractionTypesEnum saftDataExtractionType) 
            : base(fiscalClient, userId, isInCloud, exportRawData, certificatePem, fromDate, toDate, saftDataExtractionType)
        {
            // The 'as' cast yields null for any other configuration type, so the check below
            // raises an ArgumentException at construction instead of a null reference later.
            _clientConfiguration = fiscalClient.FiscalModulImplementationConfiguration as ClientConfigurationPortugal;

            if (_clientConfiguration == null)
            {
                throw new ArgumentException($"Fiscal client configuration is not ClientConfigurationPortugal");
            }
        }

        protected override void HandleGeneralInfo()
        {
            base.HandleGeneralInfo();

            _saftDocument.GeneralInfo.ProgramType = _clientConfiguration.ProgramType;
            _saftDocument.GeneralInfo.NifSoftwareProducer = _clientConfiguration.NifSoftwareProducer;
            _saftDocument.GeneralInfo.SoftwareCertificateNumber = _clientConfiguration.SoftwareCertificateNumber;
            _saftDocument.GeneralInfo.CashVatSchema = _clientConfiguration.CashVatSchemaApplied;
            // Begin and end dates come from the tracked book dates, not the requested range,
            // except when the extraction type is Undefined or no document was pushed.
            _saftDocument.GeneralInfo.FromDate = GetBeginDate();
            _saftDocument.GeneralInfo.ToDate = GetEndDate();
            _saftDocument.GeneralInfo.BusinessSector = _fiscalClient.BusinessSector;
        }

        protected override void PushDocumentPreProcess(StoredDocument storedDocument)
        {
            base.PushDocumentPreProcess(storedDocument);

            var docDate = storedDocument.Document.BookDate;

            if (docDate < _minDocDate)
            {
                _minDocDate = docDate;
            }

            if (docDate > _maxDocDate)
            {
                _maxDocDate = docDate;
            }

            // After the min/max update the extraction type can overwrite the minimum. For Daily it
            // becomes the book date pushed last, so push order decides the begin date. For Monthly
            // it is replaced when the pushed month number is larger, ignoring the year; e.g. a
            // minimum in March and a pushed April document make the April date the minimum.
            if (DataExtractionType == SaftDataExtractionTypesEnum.Daily)
            {
                _minDocDate = docDate;
            }
            else if (DataExtractionType == SaftDataExtractionTypesEnum.Monthly &&
                     docDate.Month > _minDocDate.Month)
            {
                _minDocDate = docDate;
            }

            // Handling some additional data that we not always get to see

            HandleFiscalResponseData(storedDocument);
        }

        /// <summary>
        /// The start is FromDate when nothing was pushed, the tracked day for Daily, the 1st of the
        /// tracked month for Monthly, and FromDate otherwise; since dateTime is already a Date, the
        /// hour, minute and second below are zero.
        /// </summary>
        private DateTime GetBeginDate()
        {
            if (_minDocDate == DateTimeOffset.MaxValue)
            {
                return FromDate.Date;
            }

            var dateTime = _minDocDate.Date;

            if (DataExtractionType == SaftDataExtractionTypesEnum.Daily)
            {
                return dateTime;
            }

            if (DataExtractionType == SaftDataExtractionTypesEnum.Monthly)
            {
                return new DateTime(dateTime.Year, dateTime.Month, 1, dateTime.Hour, dateTime.Minute, dateTime.Second);
            }

            return FromDate.Date;
        }

        /// <summary>
        /// The end is ToDate when nothing was pushed and the latest book day for Daily. For Monthly
        /// it is that day if it falls in the current local month, otherwise the month's last day;
        /// e.g. a latest document on the 10th of a past 30-day month gives the 30th.
        /// </summary>
        private DateTime GetEndDate()
        {
            if (_maxDocDate == DateTimeOffset.MinValue)
            {
                return ToDate.Date;
            }

            var dateTime = _maxDocDate.Date;

            if (DataExtractionType == SaftDataExtractionTypesEnum.Daily)
            {
                return dateTime;
            }

            var currentDate = DateTime.Now;

            if (DataExtractionType == SaftDataExtractionTypesEnum.Monthly)
            {
                if (currentDate.Month == dateTime.Month && currentDate.Year == dateTime.Year)
                {
                    return dateTime;
                }

                // The 1st of the month plus one month minus one day is the last calendar day, so
                // month lengths and leap years are left to DateTime.
                return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(1).AddDays(-1);
            }
            
            return ToDate.Date;
        }

        /// <summary>
        /// Copies ATCUD, Hash, HashControl and FiscalDocumentType from the document only where the
        /// response lacks them, so values already on the response win; presence is checked on
        /// AdditionalFields while writes go to AdditionalFieldsProtected.
        /// </summary>
        private void HandleFiscalResponseData(StoredDocument storedDocument)
        {
            var document = storedDocument.Document;
            var fiscalResponse = storedDocument.FiscalResponse;

            if (fiscalResponse == null || document == null)
            {
                return;
            }

            if (!fiscalResponse.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.ATCUD) &&
                document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.ATCUD))
            {
                fiscalResponse.AdditionalFieldsProtected[PortugalDocumentAdditionalFields.ATCUD] = document.AdditionalFields[PortugalDocumentAdditionalFields.ATCUD];
            }

            if (!fiscalResponse.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.Hash) &&
                document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.Hash))
            {
                fiscalResponse.AdditionalFieldsProtected[PortugalDocumentAdditionalFields.Hash] = document.AdditionalFields[PortugalDocumentAdditionalFields.Hash];
            }

            if (!fiscalResponse.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.HashControl) &&
                document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.HashControl))
            {
                fiscalResponse.AdditionalFieldsProtected[PortugalDocumentAdditionalFields.HashControl] = document.AdditionalFields[PortugalDocumentAdditionalFields.HashControl];
            }

            if (!fiscalResponse.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.FiscalDocumentType) &&
                document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.FiscalDocumentType))
            {
                fiscalResponse.AdditionalFieldsProtected[PortugalDocumentAdditionalFields.FiscalDocumentType] = document.AdditionalFields[PortugalDocumentAdditionalFields.FiscalDocumentType];
            }

            // The fiscalDocumentType should always be provided, if not the mapping logic should be executed to store the correct document type
            if (!fiscalResponse.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.FiscalDocumentType))
            {
                // When neither side supplied a type it is derived, e.g. FT for a plain invoice and
                // NC for a cancelling invoice or receipt; types the mapper does not handle store
                // an empty string.
                fiscalResponse.AdditionalFieldsProtected[PortugalDocumentAdditionalFields.FiscalDocumentType] = PortugalDocumentTypeMapper.MapDocumentType(document, _fiscalClient, _clientConfiguration);
            }
        }
    }
}
