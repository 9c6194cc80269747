/*
 * Holds one company identification entry: a kind, picked from a fixed enum, and its identifier
 * text. Json.NET writes and reads the kind as its EnumMember text. A TypeConverter attribute also
 * registers a converter for string conversion of the kind. A static list names three kinds set
 * apart from the rest, and each read of it builds a fresh list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Configuration
{
    public class CompanyIdentification
    {
        /// <summary>
        /// StringEnumConverter writes the EnumMember text instead of the number, so TaxNumber is
        /// stored in JSON as "[1] = TaxNumber" rather than 1.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [TypeConverter(typeof(EnumMemberEnumConverter))]
        public enum IdentificationType
        {
            /// <summary>
            /// No member has an explicit value, so the bracketed number in each text matches its
            /// underlying value, from VatNumber at 0 to OrganizationIdentificationNumber at 19.
            /// Inserting a member mid-list shifts every later value and breaks that match.
            /// </summary>
            [System.Runtime.Serialization.EnumMember(Value = "[0] = VatNumber")]
            VatNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[1] = TaxNumber")]
            TaxNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[2] = GlnNumber")]
            GlnNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[3] = BusinessIdentificationNumber")]
            BusinessIdenticationNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[4] = Statistical classification")]
            StatisticalClassification,
            [System.Runtime.Serialization.EnumMember(Value = "[5] = CommercialRegisterNumber")]
            CommercialRegisterNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[6] = CommercialRegisterNumberOffice")]
            CommercialRegisterNumberOffice,
            [System.Runtime.Serialization.EnumMember(Value = "[7] = TradeRegisterNumber")]
            TradeRegisterNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[8] = TaxOfficeNumber")]
            TaxOfficeNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[9] = GstNumber")]
            GstNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[10] = QstNumber")]
            QstNumber,
            [System.Runtime.Serialization.EnumMember(Value = "[11] = ERoutingCode")]
            ERoutingCode,
            [System.Runtime.Serialization.EnumMember(Value = "[12] = LocationIdentification")]
            LocationIdentification,
            [System.Runtime.Serialization.EnumMember(Value = "[13] = Reseller")]
            Reseller, // used by Sweden
            [System.Runtime.Serialization.EnumMember(Value = "[14] = ID")]
            ID, // used by Norway
            [System.Runtime.Serialization.EnumMember(Value = "[15] = NL_OIN")]
            NL_OIN,
            [System.Runtime.Serialization.EnumMember(Value = "[16] = FID")]
            FID, // used by SAF-T (Saft)
            [System.Runtime.Serialization.EnumMember(Value = "[17] = Saftpt")]
            Saftpt, // used by Portugal
            [System.Runtime.Serialization.EnumMember(Value = "[18] = CPR")]
            CPR, // used by Denmark (001 ManagementController_Denmark)
            [System.Runtime.Serialization.EnumMember(Value = "[19] = OrganizationIdentificationNumber")]
            OrganizationIdentificationNumber, // used by Norway (001 ManagementController_Norway, SAF-T export)
        }

        /// <summary>
        /// Virtual, so a subclass can override how the kind is read or stored.
        /// </summary>
        public virtual IdentificationType Type { get; set; }

        /// <summary>
        /// Nothing in this class checks the value, so it may be null or empty.
        /// </summary>
        public string Identification { get; set; }

        /// <summary>
        /// A new list is built on every read, so a caller that adds or removes entries never
        /// changes what later reads return.
        /// </summary>
        public static List<IdentificationType> NotUniqueTypes
        {
            get
            {
                return new List<IdentificationType>
                {
                    IdentificationType.CommercialRegisterNumberOffice,
                    IdentificationType.StatisticalClassification,
                    IdentificationType.TaxOfficeNumber,
                };
            }
        }

        /// <summary>
        /// Re-parameterless constructor required for the json serializer
        /// </summary>
        public CompanyIdentification() { }
    }
}
