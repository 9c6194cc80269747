/*
 * Wraps a business premise request under one named property for JSON. The parameterless
 * constructor allows the object to be built empty or deserialized.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{

    public class BusinessPremiseRequestContainer
    {
        public BusinessPremiseRequestContainer()
        {
        }

        public BusinessPremiseRequestContainer(BusinessPremiseRequest request)
        {
            BusinessPremiseRequest = request;
        }

        public BusinessPremiseRequest BusinessPremiseRequest { get; set; }
    }
}
