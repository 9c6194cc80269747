/*
 * Plain settable properties describing a company with its representative and subsidiaries, a
 * product identified by a serial number, and a reply carrying a connector password. No member
 * holds logic or a default value.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Activation
{
    public class CompanyActivation
    {
        public string CompanyName { get; set; }
        public string SmallName { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Tk { get; set; }
        public string Activity { get; set; }
        public string VatNumber { get; set; }
        public string Doy { get; set; }
        public string PhoneNumber { get; set; }
        public string GemhNumber { get; set; }
        public string RepresentativeName { get; set; }
        public string RepresentativeSurname { get; set; }
        public string RepresentativeVatNumber { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until assigned, and readers must allow for null.
        /// </summary>
        public List<CompanyActivationSubsidiaries> Subsidiaries { get; set; }
    }

    public class ProductActivation
    {
        public string SerialNumber { get; set; }
    }
        
    public class ProductActivationResponse
    {
        public string ConnectorPassword { get; set; }
    }

}
