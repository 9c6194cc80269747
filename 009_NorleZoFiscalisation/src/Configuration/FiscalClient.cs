using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// A fiscal client consists of all configuration parameters needed for the fiscalisation of transaction on POS terminal level.
    /// </summary>
    public class FiscalClient : ConfigurationValidationBase, IEquatable<FiscalClient>
    {
        /// <summary>
        /// If not specified, a newly generated GUID value which is specific to the country implementation, store number, terminal number shall be used. 
        /// It shall not change due the re-initialization process.
        /// </summary>
        [Required]
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// A uniquely ID of a license consumer (e.g. POS display unit / server installation, RegisterId).
        /// </summary>        
        public Guid LicenseConsumerId { get; set; }

        /// <summary>
        /// Version of the used software.
        /// </summary>
        public string UsedVersion { get; set; }

        /// <summary>
        /// Indicates on which platform type this software is running [Win32, .Net, Java, C++, PHP].
        /// </summary>
        /// <seealso cref="NorleZo.Fiscalisation.Configuration.PlatformType"/>
        public PlatformType? PlatformType { get; set; }

        /// <summary>
        /// The unique id of the distributor/partner. A distributor/partner in the portal represents a business relation containing some kind of property information like how shall the clients be filtered.
        /// </summary>    
        public Guid DistributerId { get; set; }

        /// <summary>
        /// The business sector this software targets it's development, e.g. <see cref="Configuration.BusinessSector.Gastronomy"/> or <see cref="Configuration.BusinessSector.Retail"/>.
        /// </summary>
        /// <seealso cref="NorleZo.Fiscalisation.Configuration.BusinessSector"/>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BusinessSector? BusinessSector { get; set; }

        /// <summary>
        /// The parameter list to be maintained in the distributor profile.
        /// </summary>
        /// <seealso cref="NorleZo.Fiscalisation.Configuration.ConfigurationParameter"/>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> DistributorParameter { get; set; }

        /// <summary>
        /// License key required for some implementation, optional
        /// </summary>
        public string LicenseKey { get; set; }

        /// <summary>
        /// The country based company configuration.
        /// </summary>
        [Required]
        public FiscalCountry FiscalCountry { get; set; }

        /// <summary>
        /// The country region in which the fiscal application will be installed. (e.g Portugal: "Madeira" or "Continent").
        /// </summary>
        public string FiscalRegion { get; set; }

        /// <summary>
        /// Company number. Mandatory in South Korea. (private information)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyNumber { get; set; }

        /// <summary>
        /// Company name. (private information)
        /// </summary>        
        [Required]
        public string CompanyName { get; set; }

        /// <summary>
        /// Company address.  (private information)
        /// </summary>
        [GermanFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Address CompanyAddress { get; set; }

        /// <summary>
        /// The VAT, TAX or any other company identification as per requirement of the local legislation. A list of possible identifications can be found in <seealso cref="NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType"/>.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public CompanyIdentification[] CompanyIdentification { get; set; }

        /// <summary>
        /// The value for the legal form as per requirement of the local legislation. 
        /// It is required for the French metrology and serves as a normalized shortform of the companies legal type.
        /// 
        /// Example for France: &lt;FORME_JURIDIQUE_SOCIETE&gt; 
        ///  
        /// Forme juridique de l'établissement pour identifier les sociétés (SA, EURL, SARL, etc...). 
        /// Liste : 
        /// 
        /// SOCIETES ET COOPERATIVES : 
        /// SA : Société anonyme 
        /// SNC : Société en nom collectif 
        /// SAS : Société par action simplifiée 
        /// SARL : Société à responsabilité limitée 
        /// EURL : Entreprise unipersonnelle à responsabilité limitée 
        /// SCEA : Société civile d’exploitation agricole 
        /// SCA : Société en commanditaire par actions 
        /// GIE : Groupement d’intérêt économique 
        /// GEIE : Groupement européen d’intérêt économique 
        /// SCIC : Société coopérative d’intérêt collectif 
        /// SCOP : Société coopérative et participative 
        /// 
        /// INDIVIDUELLES : 
        /// EI : Entreprise individuelle 
        /// EIRL : Entreprise individuelle à responsabilité limitée 
        /// MICRO : Micro entrepreneur 
        ///         
        /// Restricted values: SCEA, SARL, SA, SAS, EURL, EIRL, SNC, Micro-entreprise, AE </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LegalForm { get; set; }

        /// <summary>
        /// The value for the register capital, required for the French metrology.
        ///             
        /// Montant du capital de l’entreprise, seulement si société </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Capital { get; set; }

        /// <summary>
        /// The VAT number for the company where this software is installed.
        /// </summary>
        public string CompanyVatNumber
        {
            // Returns the Identification of the first VatNumber entry in CompanyIdentification. It
            // is null when the array is null, has no such entry, or that entry's Identification is
            // null. Later entries of the same type are ignored.
            get { return _GetFirstOrDefaultCompanyIdentification(Configuration.CompanyIdentification.IdentificationType.VatNumber)?.Identification; }
        }

        /// <summary>
        /// The TAX number for the company where this software is installed.
        /// </summary>
        public string CompanyTaxNumber
        {
            // Same lookup as CompanyVatNumber, for TaxNumber. Both properties are read-only, so to
            // change them you edit the CompanyIdentification array.
            get { return _GetFirstOrDefaultCompanyIdentification(Configuration.CompanyIdentification.IdentificationType.TaxNumber)?.Identification; }
        }

        /// <summary>
        /// The parameter list to be maintained in the company profile.
        /// </summary>
        /// <seealso cref="NorleZo.Fiscalisation.Configuration.ConfigurationParameter"/>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> CompanyParameter { get; set; }

        /// <summary>
        /// The month this company defines as it's fiscal year start month [e.g. Australia = July].
        /// </summary>
        public int FiscalYearStartMonth { get; set; }
        
        /// <summary>
        /// The retail environment store number.       
        /// </summary>
        [Required]
        public string StoreNumber { get; set; }

        /// <summary>
        /// Store name.
        /// </summary>
        [GermanFiscalisationRequired]
        public string StoreName { get; set; }

        /// <summary>
        /// Store address.
        /// </summary>
        [GermanFiscalisationRequired]
        public Address StoreAddress { get; set; }

        /// <summary>
        /// The parameter list to be maintained in the store profile.
        /// </summary>
        /// <seealso cref="NorleZo.Fiscalisation.Configuration.ConfigurationParameter"/>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> StoreParameter { get; set; }

        /// <summary>
        /// The retail environment store opening date [utc format].
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StoreOpeningDate { get; set; }

        /// <summary>
        /// The retail environment terminal number.
        /// </summary>
        [Required]
        public string TerminalNumber { get; set; }

        /// <summary>
        /// The parameter list to be maintained in the terminal profile.
        /// </summary>
        /// <seealso cref="NorleZo.Fiscalisation.Configuration.ConfigurationParameter"/>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> TerminalParameter { get; set; }

        /// <summary>
        /// Cash register object (Mandatory for German fiscalisation)
        /// Portugal: Serie number of invoices can be configured or created (POxxxx)
        /// </summary>        
        [GermanFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public CashRegister CashRegister { get; set; }

        /// <summary>
        /// The field is set to true if this client represents a test client.
        /// If this attribute changes the client needs to be re-initialized.
        /// </summary>
        public bool TestClient { get; set; }

        /// <summary>
        ///  The implementation configuration for the individual fiscal country.
        ///  Client specific configuration data extends or overrides the default configuration data of the country implementation.
        ///  The configuration object is determined by the specified FiscalCountry element and represents fields of configuration data that deviates from the standard.
        /// </summary>
        [Required]
        [JsonConverter(typeof(ClientConfigurationJsonConverter))]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IFiscalImplementationConfiguration FiscalModulImplementationConfiguration { get; set; }

        /// <summary>
        /// Flag to announce, if a simple or complex cash point closing should be done.
        /// Simple cash point closing (simpleCashPointClosing="true") stands for "Kassenabschluss (KAB)", complex cash point closing (simpleCashPointClosing="false") stands for "Tagesabschluss (TAB)" (see BMF-010219/0122-VI/4/2015, sect. 7).
        /// </summary>
        public bool SimpleCashPointClosing { get; set; }

        /// <summary>
        /// Digital receipt configuration.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DigitalReceipt.DigitalReceipt DigitalReceipt { get; set; }

        /// <summary>
        /// Left out of JSON when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string GlobalShortId { get; set; }

        /// <summary>
        /// Left out of JSON when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string IotAccessKey { get; set; }

        /// <summary>
        /// A bool is never null, so this value is always written to JSON, false included.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool MovedToCloud { get; set; }

        /// <summary>
        /// Left out of JSON when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? DecommissionedDate { get; set; }


        /// <summary>
        /// Physical or legal person.
        /// </summary>
        public bool IsLegalPerson { get; set; }

        /// <summary>
        /// Web address of company.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string WebAddress { get; set; }

        /// <summary>
        /// Defines the legal form of a person (relevant only for legal persons).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? PersonLegalForm { get; set; }

        /// <summary>
        /// Birth date of persons.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? Birthdate { get; set; }

        /// <summary>
        /// First name of persons.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname { get; set; }

        /// <summary>
        /// Last name of persons.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Lastname { get; set; }

        /// <summary>
        /// Name prefix of persons.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NamePrefix { get; set; }

        /// <summary>
        /// Name suffix of persons.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NameSuffix { get; set; }

        /// <summary>
        /// Salution of persons
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Salutation? Salutation { get; set; }


        /// <summary>
        /// Title of persons (Mr, Mss,...).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        /// <summary>
        /// Check if clients are equal or not. Two clients which are equal means that both uses the same uniqueClientIdentifier, country implementation, store number, terminal number but has some configuration differences.
        /// </summary>
        /// <param name="other">The other client instance.</param>
        /// <returns>Returns true if both are equal otherwise false.</returns>
        public bool Equals(FiscalClient other)
        {
            // A null client never equals this one.
            if (other == null)
                return false;

            // Equality rests on UniqueClientId alone. Country, store, terminal and all other
            // settings are not compared, so two clients with different configuration still count
            // as equal when their ids match.
            if (this.UniqueClientId == other.UniqueClientId)
                return true;

            return false;
        }

        /// <summary>
        /// Prints the store and terminal number and the store name of the fiscal client.
        /// </summary>
        /// <returns>The formatted string.</returns>
        public override string ToString()
        {
            // Doubled braces write literal braces around the id. Example: store "001", terminal
            // "02", name "Main", country Sweden gives "001-02 Main (Sweden, {<guid>})".
            return string.Format("{0}-{1} {2} ({3}, {{{4}}})", this.StoreNumber, this.TerminalNumber, this.StoreName,
                this.FiscalCountry.ToString(), this.UniqueClientId);
        }

        /// <summary>
        /// Encrypts plain values if necessary, sets the unique client id as salt.
        /// </summary>
        public void Encrypt()
        {
            // Encryption is handed to the country configuration together with UniqueClientId.
            // Values encrypted this way are tied to that id, so changing the id afterwards leaves
            // them bound to the old one. Without a country configuration nothing happens.
            if (this.FiscalModulImplementationConfiguration != null)
                this.FiscalModulImplementationConfiguration.Encrypt(this.UniqueClientId);
        }

        /// <summary>
        /// Linear scan where the first match wins. Null entries are skipped, and a null array gives
        /// null instead of throwing.
        /// </summary>
        private CompanyIdentification _GetFirstOrDefaultCompanyIdentification(CompanyIdentification.IdentificationType type)
        {
            if (this.CompanyIdentification == null)
                return null;

            foreach (var item in this.CompanyIdentification)
            {
                if (item != null && item.Type == type)
                    return item;
            }
            return null;
        }
    }
}
