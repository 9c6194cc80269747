/*
 * Carries a message type name and its array of string parameters.
 */
namespace NorleZo.Cloud.Shared.Model.Messages
{
    public class MessageApiModel
    {
        public string MessageTypeName { get; set; }

        public string[] Parameter { get; set; }
    }
}
