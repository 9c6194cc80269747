/*
 * Holds the signature and control unit serial returned by a registration; the constructor throws
 * if either is null or empty.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;

public sealed class CentralControlUnitResponse
{
    public CentralControlUnitResponse(string response, string controlUnitSerial)
    {
        if (string.IsNullOrEmpty(response))
            throw new ArgumentNullException(nameof(response));

        if (string.IsNullOrEmpty(controlUnitSerial))
            throw new ArgumentNullException(nameof(controlUnitSerial));

        Signature = response;
        ControlUnitSerial = controlUnitSerial;
    }

    /// <summary>
    /// JsonProperty lets Json.NET read and write these properties even though their setters are
    /// private.
    /// </summary>
    [JsonProperty]
    public string Signature { get; private set; }
    [JsonProperty]
    public string ControlUnitSerial { get; private set; }
}
