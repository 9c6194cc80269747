/*
 * Two commands; the default value 0 means None.
 */
namespace NorleZo.Fiscalisation.Model;

public enum ExecutionCommands
{
    None = 0,
    UpdateTse = 1,
}
