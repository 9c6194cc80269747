/*
 * Holds one typed company identifier, such as a VAT or tax number; a client can carry several of
 * these in an array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Configuration {
    public class CompanyIdentification
    {
        /// <summary>
        /// Values are written and read as their EnumMember texts, so JSON holds for example "[0] =
        /// VatNumber" rather than the bare name, and each stored value shows both number and name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [TypeConverter(typeof(EnumMemberEnumConverter))]
        public enum IdentificationType {
            [EnumMember(Value = "[0] = VatNumber")]
            VatNumber = 0,
            [EnumMember(Value = "[1] = TaxNumber")]
            TaxNumber = 1,
            [EnumMember(Value = "[2] = GlnNumber")]
            GlnNumber = 2,
            [EnumMember(Value = "[3] = BusinessIdentificationNumber")]
            BusinessIdenticationNumber = 3,
            [EnumMember(Value = "[4] = Statistical classification")]
            StatisticalClassification = 4,
            [EnumMember(Value = "[5] = CommercialRegisterNumber")]
            CommercialRegisterNumber = 5,
            [EnumMember(Value = "[6] = CommercialRegisterNumberOffice")]
            CommercialRegisterNumberOffice = 6,
            [EnumMember(Value = "[7] = TradeRegisterNumber")]
            TradeRegisterNumber = 7,
            //These are the current types which are supported by FiscalCore.
            //To protect this library against library refrences, the type is saved as string representation.
        }

        public virtual IdentificationType Type { get; set; }
        public string Identification { get; set; }

        /// <summary>
        /// A new list is built on each read, so a caller can change it without affecting any other
        /// caller.
        /// </summary>
        public static List<IdentificationType> NotUniqueTypes { get => new List<IdentificationType> 
            { IdentificationType.CommercialRegisterNumberOffice, IdentificationType.StatisticalClassification }; }
    }
}
