using System;

using Microsoft.Azure.Devices.Client;

using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Model.Helper;

/// <summary>
/// Adds update callbacks to the shared device client state.
/// </summary>
internal class IotServiceClientUpdates : IotServiceClientBase
{
    /// <summary>
    /// Gets or sets the callback action as soon as client receive
    /// new update information.
    /// </summary>
    /// <value>
    /// The callback action.
    /// </value>
    internal Action<string, int> CallbackImageUpdateAction
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the callback configuration update action.
    /// </summary>
    /// <value>
    /// The callback configuration update action.
    /// </value>
    internal Action<string, string, CommandExecutionParameter> CallbackConfigurationUpdateAction
    {
        get;
        set;
    }
}
