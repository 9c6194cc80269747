namespace NorleZo.Cloud.Shared.Model.Iot
{
    /// <summary>
    /// This is sended to the clients to update the images. 
    /// </summary>
    public class IotConfigurationImageChanged
    {
        /// <summary>
        /// Order identifies which image changed.
        /// </summary>
        public int Order { get; set; }
    }
}
