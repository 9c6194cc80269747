/*
 * Records what triggered an action; Undefined = 0 is the default value.
 */
namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    public enum TriggerSources
    {
        Undefined = 0,
        Automatic = 1,
        Manual = 2,
        Backend = 3,
        Client = 4
    }
}
