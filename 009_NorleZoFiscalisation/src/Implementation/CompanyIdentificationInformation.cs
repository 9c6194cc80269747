/*
 * Describes how a country treats one company identification type: its caption, whether it is
 * mandatory, and an optional description.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation
{
    public class CompanyIdentificationInformation
    {
        /// <summary>
        /// The empty-string defaults mean an instance built with the parameterless constructor has
        /// no null text.
        /// </summary>
        public string Caption { get; set; } = string.Empty;
        public MandatoryType Mandatory { get; set; }
        public string Description { get; set; } = string.Empty;

        public CompanyIdentificationInformation()
        {
        }

        public CompanyIdentificationInformation(string caption, MandatoryType mandatory, string description = "")
        {
            Caption = caption;
            Mandatory = mandatory;
            Description = description;
        }
    }
}
