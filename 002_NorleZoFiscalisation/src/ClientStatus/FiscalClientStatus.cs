using System.Collections.Generic;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model
{
    /// <summary>
    /// The state of a fiscal client (information/status): filled by the country module
    /// (GetCountryUnspecificFiscalClientStatus plus its own values); the trusted module adds
    /// whether a cloud connection is possible.
    /// </summary>
    public class FiscalClientStatus
    {
        public FiscalClientState State { get; set; }

        public string StoreNumber { get; set; }

        public string TerminalNumber { get; set; }

        public string VatNumber { get; set; }

        public FiscalCountry FiscalCountry { get; set; }

        public string FiscalSoftwareVersion { get; set; }

        public int CloudMessagesQueued { get; set; }

        public int CloudMessagesStoragePeriod { get; set; }

        public bool Alert { get; set; }

        public bool Online { get; set; }

        public List<SecurityDeviceStateElement> SecurityDeviceStates { get; set; }

        /// <summary>
        /// True once the client has connected to the cloud with valid credentials.
        /// </summary>
        public bool CloudConnectionPossible { get; set; }
    }
}
