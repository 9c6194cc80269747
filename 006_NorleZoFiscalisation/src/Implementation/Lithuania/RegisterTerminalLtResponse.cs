/*
 * Holds terminal registration results: a transport module PFX certificate with its encrypted
 * private-key secret, and cash register and security module registration identifiers.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania;

public class RegisterTerminalLtResponse
{
    public string TransportModuleCertificatePfx { get; set; }
    public string TransportModuleCertificatePrivateKeySecretEncrypted { get; set; }
    public string CashRegisterRegistrationNo { get; set; }
    public string CashRegisterRegistrationID { get; set; }
    public string SecurityModuleRegistrationNo { get; set; }
}
