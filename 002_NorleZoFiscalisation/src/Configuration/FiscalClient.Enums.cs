/*
 * Lists the two environments, Local and Cloud, for a fiscal module.
 */
namespace NorleZo.Fiscalisation.Configuration
{
    public enum FiscalModuleEnvironment
    {
        Local,
        Cloud
    }
}
