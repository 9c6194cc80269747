using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Defines an implementation of <see cref="IFiscalCountryProperties"/> as a base class.
    /// </summary>
    public abstract class FiscalCountryPropertiesBase<TRequiredAttribute> : IFiscalCountryProperties where TRequiredAttribute : RequiredAttribute
    {
        #region Abstract Properties

        /// <summary>
        /// Gets the fiscal country.
        /// </summary>
        /// <value>
        /// The fiscal country.
        /// </value>
        public abstract FiscalCountry FiscalCountry { get; }

        /// <summary>
        /// Gets a value indicating whether this counrty property implementation supports the fiscal device line interface API.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [fiscal line interface]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool FiscalLineInterface { get; }

        /// <summary>
        /// Gets the supported fiscal document types.
        /// </summary>
        /// <value>
        /// The supported document types.
        /// </value>
        public abstract List<DocumentType> FiscalDocumentTypes { get; }

        /// <summary>
        /// Gets the supported document types.
        /// </summary>
        /// <value>
        /// The supported document types.
        /// </value>
        public abstract List<DocumentType> SupportedDocumentTypes { get; }

        /// <summary>
        /// Gets the supported document types.
        /// </summary>
        /// <value>
        /// The supported document types.
        /// </value>
        public abstract List<DocumentType> NotSupportedDocumentTypes { get; }

        /// <summary>
        /// Gets the supported payment types.
        /// </summary>
        /// <value>
        /// The supported payment types.
        /// </value>
        public abstract List<PaymentType> SupportedPaymentTypes { get; }

        /// <summary>
        /// Gets the not supported payment types.
        /// </summary>
        /// <value>
        /// The not supported payment types.
        /// </value>
        public abstract List<PaymentType> NotSupportedPaymentTypes { get; }

        /// <summary>
        /// Gets the supported business transaction types.
        /// </summary>
        /// <value>
        /// The supported business transaction types.
        /// </value>
        public abstract List<BusinessTransactionType> SupportedBusinessTransactionTypes { get; }

        /// <summary>
        /// Gets the not supported business transaction types.
        /// </summary>
        /// <value>
        /// The not supported business transaction types.
        /// </value>
        public abstract List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get; }

        /// <summary>
        /// Gets the supported vat definitions.
        /// </summary>
        /// <value>
        /// The supported vat definitions.
        /// </value>
        public abstract ReadOnlyCollection<Vat> SupportedVatDefinitions { get; }

        /// <summary>
        /// Gets a value indicating whether the support of customer display is mandatory.
        /// </summary>
        /// <value>
        /// <c>true</c> if [customer display mandatory]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool CustomerDisplayMandatory { get; }

        /// <summary>
        /// Gets a value indicating whether [audit log mandatory].
        /// </summary>
        /// <value>
        /// <c>true</c> if [audit log mandatory]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool AuditLogMandatory { get; }

        /// <summary>
        /// Gets a value indicating whether [must record document reprint].
        /// </summary>
        /// <value>
        /// <c>true</c> if [must record document reprint]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool MustRecordDocumentReprint { get; }

        /// <summary>
        /// Gets a value indicating the allowed document domain to reprint.
        /// </summary>
        /// <value>
        /// The document domain allowed for reprinting.
        /// </value>
        public abstract ReceiptDomain ReprintAllowedDomain { get; }

        /// <summary>
        /// Gets a value indicating whether [must send closing per day].
        /// </summary>
        /// <value>
        /// <c>true</c> if [must send closing per day]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool MustSendClosingPerDay { get; }

        /// <summary>
        /// Gets the maximum number of hours between two closings.
        /// </summary>
        /// <value>
        /// The maximum hour interval for closing.
        /// </value>
        public abstract int MaximumHourIntervalForClosing { get; }

        /// <summary>
        /// Gets the behavior if a return document is registered with a sale.
        /// </summary>
        /// <value>
        /// The return and sale behavior.
        /// </value>
        public abstract ReturnAndSaleBehavior ReturnAndSaleBehavior { get; }

        /// <summary>
        /// Gets a value indicating whether a receipt requires a reference to a document for returns.
        /// </summary>
        /// <value>
        /// The receipt requires reference to return.
        /// </value>
        public abstract ReturnReferenceBehavior ReturnReferenceBehavior { get; }

        /// <summary>
        /// Gets the return domain allows.
        /// </summary>
        /// <value>
        /// The return domain allows.
        /// </value>
        public abstract ReceiptDomain ReturnDomainAllowed { get; }

        /// <summary>
        /// Gets a value indicating  whether the fiscal document number or reference information must be printed on the document.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [print fiscal document number]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool PrintFiscalDocumentNumber { get; }

        /// <summary>
        /// Gets the get cloud archive access license.
        /// </summary>
        /// <value>
        /// The get cloud archive access license.
        /// </value>
        public abstract string GetCloudArchiveAccessLicense { get; }

        /// <summary>
        /// Gets the country module version.
        /// </summary>
        /// <value>
        /// The country module version.
        /// </value>
        public abstract Version CountryModuleVersion { get; }

        /// <summary>
        /// Gets a value indicating whether [surcharges possible].
        /// </summary>
        /// <value>
        /// <c>true</c> if [surcharges possible]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool SurchargesPossible { get; }

        /// <summary>
        /// Gets a value indicating whether [training mode allowed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [training mode allowed]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool TrainingModeAllowed { get; }

        /// <summary>
        /// Gets the tax free vat.
        /// </summary>
        /// <value>
        /// The tax free vat.
        /// </value>
        public abstract Vat TaxFreeVat { get; }

        #endregion

        #region Virtual Properties

        /// <summary>
        /// Gets the start document type.
        /// </summary>
        /// <value>
        /// The start document type.
        /// </value>
        public virtual DocumentType StartDocumentType => DocumentType.NullReceipt;

        /// <summary>
        /// Gets the supported pay out types.
        /// </summary>
        /// <value>
        /// The supported pay out types.
        /// </value>
        public virtual List<PayOutType> SupportedPayOutTypes => new List<PayOutType>
        {
            PayOutType.CleaningMaterial,
            PayOutType.OfficeSupplies,
            PayOutType.PostalFee,
            PayOutType.Salary,
            PayOutType.Wages,
            PayOutType.BuyGoods,
            PayOutType.OtherCosts
        };

        /// <summary>
        /// Gets the not supported pay out types.
        /// </summary>
        /// <value>
        /// The not supported pay out types.
        /// </value>
        public virtual List<PayOutType> NotSupportedPayOutTypes => new List<PayOutType>();

        /// <summary>
        /// Gets a value indicating whether the fiscal module calculates tax rates.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [fiscal module calculates tax rates]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool FiscalModuleCalculatesTaxRates => false;

        /// <summary>
        /// Gets the store number valid chars regex.
        /// </summary>
        /// <value>
        /// The store number valid chars regex.
        /// </value>
        public virtual string StoreNumberValidCharsRegex => "[^a-zA-Z0-9_]";

        /// <summary>
        /// Gets the terminal number valid chars regex.
        /// </summary>
        /// <value>
        /// The terminal number valid chars regex.
        /// </value>
        public virtual string TerminalNumberValidCharsRegex => "[^a-zA-Z0-9_]";

        /// <summary>
        /// Gets the fiscal regions.
        /// </summary>
        /// <value>
        /// The fiscal regions.
        /// </value>
        public virtual List<string> FiscalRegions => new List<string>();

        /// <summary>
        /// Gets the amount decimal places.
        /// </summary>
        /// <value>
        /// The amount decimal places.
        /// </value>
        public virtual int AmountDecimalPlaces => 2;

        /// <summary>
        /// Gets the entity parameters.
        /// </summary>
        /// <value>
        /// The entity parameters.
        /// </value>
        public virtual List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>();

        /// <summary>
        /// Gets the document type and business transaction type support.
        /// </summary>
        /// <value>
        /// The document type and business transaction type support.
        /// </value>
        public virtual Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport => Document.GetDocumentTypeBusinessTransactionTypeSupport();

        #endregion

        #region IFiscalConfigurationValidation interface

        /// <summary>
        /// Validates the client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public List<ValidationError> ValidateClient(FiscalClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            List<ValidationError> errorList = new List<ValidationError>();

            // Errors are gathered from the required-attribute check, then from the
            // country-specific check, then from the character checks. A null result from either of
            // the first two counts as no errors.
            errorList.AddRange(client.ValidateCountrySpecificProperty<TRequiredAttribute>() ?? new List<ValidationError>());

            errorList.AddRange(ValidateClientImplementation(client) ?? new List<ValidationError>());

            // Both patterns match a forbidden character. Any match at all is an error, so "A-1"
            // fails the default pattern because of the '-'.
            Regex validCharsRegex = new Regex(this.StoreNumberValidCharsRegex);
            if (client.StoreNumber != null && validCharsRegex.IsMatch(client.StoreNumber))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Store number has invalid characters."));
            }

            validCharsRegex = new Regex(this.TerminalNumberValidCharsRegex);
            if (client.TerminalNumber != null && validCharsRegex.IsMatch(client.TerminalNumber))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Terminal number has invalid characters."));
            }

            return errorList;
        }

        #endregion

        /// <summary>
        /// Validates the client implementation.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <returns></returns>
        protected abstract List<ValidationError> ValidateClientImplementation(FiscalClient client);

        /// <summary>
        /// Gets the supported environments.
        /// </summary>
        /// <value>
        /// The supported environments.
        /// </value>
        public virtual List<FiscalModuleEnvironment> SupportedEnvironments =>
            new List<FiscalModuleEnvironment> { FiscalModuleEnvironment.Local };

        /// <summary>
        /// Companies the identification set.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        protected bool CompanyIdentificationSet(FiscalClient client, CompanyIdentification.IdentificationType type)
        {
            // This is true only when the first identification of the requested type has a
            // non-empty value. A null or empty array, or no entry of that type, gives false.
            if (client == null)
            {
                return false;
            }

            if (client.CompanyIdentification == null)
            {
                return false;
            }

            if (client.CompanyIdentification.Length == 0)
            {
                return false;
            }

            if (client.CompanyIdentification.Count(c => c.Type == type) == 0)
            {
                return false;
            }

            return !string.IsNullOrEmpty(client.CompanyIdentification.FirstOrDefault(f => f.Type == type)?.Identification);
        }

        /// <summary>
        /// Checks the address.
        /// </summary>
        /// <param name="errorList">The error list.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="address">The address.</param>
        /// <exception cref="ArgumentNullException"></exception>
        protected void CheckAddress(List<ValidationError> errorList, string objectName, Configuration.Address address)
        {
            // A missing errorList or objectName is a caller error and throws. A missing address is
            // a configuration error and is only added to the list.
            if (errorList == null)
            {
                throw new ArgumentNullException(nameof(errorList));
            }

            if (string.IsNullOrEmpty(objectName))
            {
                throw new ArgumentNullException(nameof(objectName));
            }

            if (address == null)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, $"{objectName} must not be null."));
            }
            else
            {
                // Each empty address part adds its own error, so a caller sees every gap at once.
                if (string.IsNullOrEmpty(address.Street))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, $"{objectName}.Street must not be null."));
                }

                if (string.IsNullOrEmpty(address.StreetNumber))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, $"{objectName}.StreetNumber must not be null."));
                }

                if (string.IsNullOrEmpty(address.City))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, $"{objectName}.City must not be null."));
                }

                if (string.IsNullOrEmpty(address.PostalCode))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, $"{objectName}.PostalCode must not be null."));
                }
            }
        }
    }
}
