/*
 * Request body pairing a message header with the business premise it carries.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class BusinessPremiseRequest
    {
        public MessageHeader Header { get; set; }
        public BusinessPremise BusinessPremise { get; set; }
    }
}
