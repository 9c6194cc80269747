/*
 * Checks a terminal's push configuration, returning an int command through out, and updates that
 * terminal's push configurations.
 */
using System;

namespace NorleZo.Cloud.Shared.Provider
{
    public interface IPushConfigurationDataProvider
    {
        bool CheckForTerminalPushConfiguration(Guid terminalId, out int command);
        void UpdatePushConfigurationsForTerminal(Guid terminalId);
    }
}
