/*
 * Carries a message type name with its ordered string parameters.
 */
namespace NorleZo.Cloud.AzureBlob.Model.Messages
{
    public class MessageApiModel
    {
        public string MessageTypeName { get; set; }
        public string[] Parameter { get; set; }
    }
}
