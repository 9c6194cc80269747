/*
 * Records where an item was created; Undefined = 0 is the enum default.
 */
namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    public enum CreatedSources
    {
        Undefined = 0,
        Portal = 1,
        Client = 2,
        CloudClient = 3,
        DesktopClient = 4,
    }

}
