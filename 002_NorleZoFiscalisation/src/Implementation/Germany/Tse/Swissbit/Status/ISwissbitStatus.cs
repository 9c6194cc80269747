/*
 * Exposes a read-only snapshot of a TSE's status: firmware, storage capacity and current size,
 * security flags, initialization state, transaction, signature and client counts with their
 * limits, certificate expiry, export size and public key data.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;

public interface ISwissbitStatus
{
    string FirmwareType { get; }
    uint FirmwareId { get; }
    uint TseCapacity { get; }
    uint TseCurrentSize { get; }
    byte TseSecurity { get; }
    bool TseSecurityValidTimeSet { get; }
    bool TseSecuritySelfTestPassed { get; }
    bool TseSecurityCtssInterfaceActive { get; }
    bool TseTsecurityExportAllowedIfCspTestFails { get; }
    TseInitializationState TseInitializationState { get; }
    bool DataImportInitialized { get; }
    bool InitialPukChanged { get; }
    bool InitialAdminPinChanged { get; }
    bool InitialTimeAdminPinChanged { get; }
    uint TimeUntilNextSelftest { get; }
    /// <summary>
    /// Started transactions, signatures and registered clients each come paired with a Max
    /// property, so the remaining headroom is the current count subtracted from its maximum.
    /// </summary>
    uint StartedTransactions { get; }
    uint MaxStartedTransactions { get; }
    uint CreatedSignatures { get; }
    uint MaxSignatures { get; }
    uint RegisteredClients { get; }
    uint MaxRegisteredClients { get; }
    /// <summary>
    /// Raw expiry value, with a DateTimeOffset form on the next property.
    /// </summary>
    ulong CertificateExpirationDate { get; }
    DateTimeOffset CertificateExpirationDateTimeOffset { get; }
    ulong TseExportSize { get; }
    Version TseHardwareVersion { get; }
    Version TseSoftwareVersion { get; }
    string TseFormFactor { get; }
    uint MaxTimeSynchronizationDelay { get; }
    uint MaxUpdateDelay { get; }
    uint LastHeaderBlockIndex { get; }
    ushort TsePublicKeyLength { get; }
    byte[] TsePublicKey { get; }
    string TsePublicKeyString { get; }
    string TseSerial { get; }
    string TseDescription { get; }
    string CspKeyReference { get; }
}
