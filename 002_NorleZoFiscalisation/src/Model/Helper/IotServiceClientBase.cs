using System;

using Microsoft.Azure.Devices.Client;

namespace NorleZo.Fiscalisation.Model.Helper;

/// <summary>
/// Shared state for IoT device clients; every property is unset until assigned.
/// </summary>
internal class IotServiceClientBase
{
    /// <summary>
    /// Gets or sets the device client.
    /// </summary>
    /// <value>
    /// The device client.
    /// </value>
    internal DeviceClient IotClient
    {
        // No lifetime handling here; whoever assigns the device client decides when to open and
        // dispose it.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the unique client identifier.
    /// </summary>
    /// <value>
    /// The unique client identifier.
    /// </value>
    internal Guid UniqueClientId
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the cloud api key.
    /// </summary>
    /// <value>
    /// The cloud api key.
    /// </value>
    internal string CloudApiKey
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the cloud API secret.
    /// </summary>
    /// <value>
    /// The cloud API secret.
    /// </value>
    internal string CloudApiSecret
    {
        get;
        set;
    }
}
