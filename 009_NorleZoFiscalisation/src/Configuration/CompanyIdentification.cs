/*
 * Describes one company identifier as a type and value pair. It also holds the enum of possible
 * identifier types and the set of types that may appear more than once for one company.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Configuration
{
    public class CompanyIdentification
    {
        /// <example>1, 2, 3 where TaxNumber = 2</example>
        public virtual IdentificationType Type { get; set; }

        /// <example>678123456</example>
        public string Identification { get; set; }

        /// <summary>
        /// Contains IdentificationTypes which can appear multple times at the company.
        /// </summary>
        public static List<IdentificationType> NotUniqueTypes
        {
            get
            {
                // Builds a new list on every read, so a caller that changes the returned list
                // affects no other caller.
                return new List<IdentificationType> { IdentificationType.CommercialRegisterNumberOffice, IdentificationType.StatisticalClassification };
            }
        }
        
        /// <summary>
        /// Identfication types
        /// </summary>
        public enum IdentificationType
        {
            /// <summary>
            /// Each label starts with the member's implicit ordinal in brackets: 0 for VatNumber up
            /// to 8 for TaxOfficeNumber. Adding or reordering members shifts the numbers but not
            /// the labels, so both must be changed together.
            /// </summary>
            [EnumMember(Value = "[0] = VatNumber")]
            VatNumber,

            [EnumMember(Value = "[1] = TaxNumber")]
            TaxNumber,

            [EnumMember(Value = "[2] = GlnNumber")]
            GlnNumber,

            [EnumMember(Value = "[3] = BusinessIdentificationNumber")]
            BusinessIdenticationNumber,

            [EnumMember(Value = "[4] = Statistical classification")]
            StatisticalClassification,

            [EnumMember(Value = "[5] = CommercialRegisterNumber")]
            CommercialRegisterNumber,

            [EnumMember(Value = "[6] = CommercialRegisterNumberOffice")]
            CommercialRegisterNumberOffice,

            [EnumMember(Value = "[7] = TradeRegisterNumber")]
            TradeRegisterNumber,

            [EnumMember(Value = "[8] = TaxOfficeNumber")]
            TaxOfficeNumber
        }
    }    
}
