/*
 * Where a fiscal module runs, local or cloud; a country lists the ones it allows in
 * SupportedEnvironments.
 */
namespace NorleZo.Fiscalisation.Configuration
{
    public enum FiscalModuleEnvironment
    {
        Local,
        Cloud
    }
}
