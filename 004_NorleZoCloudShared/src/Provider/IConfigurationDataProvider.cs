/*
 * Contract for per-terminal configuration strings, keyed by terminal Guid, with a principal Guid
 * scoping the reads and existence checks. Existence can be checked three ways: by terminal ID; by
 * identification type and value plus store and terminal numbers; or by organisation plus store and
 * terminal numbers. Upserting and deleting take only the terminal ID.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Cloud.Shared.Provider
{
    public interface IConfigurationDataProvider
    {
        bool CheckConfigurationExists(Guid terminalId, Guid principalId);
        bool CheckConfigurationExists(int identificationType, string identification, string storeNumber, string terminalNumber, Guid principalId);
        bool CheckConfigurationExists(Guid organisationId, string storeNumber, string terminalNumber, Guid principalId);
        bool UpsertConfiguration(Guid terminalId, string configuration);
        void DeleteConfiguration(Guid terminalId);
        string GetConfigurationString(Guid terminalId, Guid principalId);
        Guid[] GetConfigurationIds(Guid principalId);
        List<string> GetConfigurationStrings(Guid principalId);
        bool TerminalAccessAllowed(Guid principalId, Guid terminalId);
    
    }
}
