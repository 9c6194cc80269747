/*
 * Reply body holding a message header and, when set, an error code and message.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class BusinessPremiseResponse
    {
        public MessageHeader Header { get; set; }
        public ResponseError Error { get; set; }
    }
}
