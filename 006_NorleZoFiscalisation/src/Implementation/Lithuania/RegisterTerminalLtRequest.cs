/*
 * Carries a security module series number as the only input of a terminal registration.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania;

public class RegisterTerminalLtRequest
{
    public string SecurityModuleSeriesNo { get; set; }
}
