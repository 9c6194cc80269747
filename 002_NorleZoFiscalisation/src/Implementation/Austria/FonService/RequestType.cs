/*
 * Request kinds with explicit values in two groups: 3 to 6 for validation and cash register
 * actions, 10 to 12 for security certificates.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    public enum RequestType
    {
        Validation = 3,

        RegisterCashRegister = 4,
        UnregisterCashRegister = 5,
        SetCashRegisterState = 6,

        RegisterSecurityCertificate = 10,
        UnregisterSecurityCertificate = 11,
        StateSecurityCertificateState = 12,
    }
}
