/*
 * Certificate dropout reasons; unlike CashRegisterDropoutReason, NotWorking here is 2, not 5.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    public enum SecurityCertificateDropoutReason
    {
        Stolen = 1,

        NotWorking = 2,

        PlanedDropout = 6,

        Unrepairable = 7,

        Others = 99,
    }
}
