/*
 * Contract for a country-specific configuration; Json.NET reads and writes it through
 * ClientConfigurationJsonConverter, since an interface type cannot be created directly.
 */
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Configuration
{
    [JsonConverter(typeof(ClientConfigurationJsonConverter))]
    public interface IFiscalImplementationConfiguration
    {
        FiscalCountry FiscalCountry { get; }
        void Encrypt(Guid uniqueClientId);
        void RemoveSensitiveData();
        void PreserveValues(IFiscalImplementationConfiguration oldConfiguration);
    }
}
