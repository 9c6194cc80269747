/*
 * Per-country configuration contract that can encrypt or strip its sensitive data, carry values
 * over from an older configuration and push cloud updates.
 */
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Json.NET serializes this interface through the named converter.
    /// </summary>
    [JsonConverter(typeof(ClientConfigurationJsonConverter))]
    public interface IFiscalImplementationConfiguration
    {
        FiscalCountry FiscalCountry { get; }

        void Encrypt(Guid uniqueClientId);

        void RemoveSensitiveData();

        bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration);

        void UpdateCloudConfiguration(Guid uniqueClientId, Common.ICloudConnector connector);
    }
}
