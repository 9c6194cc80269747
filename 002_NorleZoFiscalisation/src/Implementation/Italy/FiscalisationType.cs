/*
 * Lists fiscalisation kinds for Italy; Printer is the only member.
 */
namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public enum FiscalisationType
    {
        Printer,
    }
}
