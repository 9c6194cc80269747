/*
 * Outer object whose single property holds the business premise reply.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{

    public class BusinessPremiseResponseContainer
    {
        public BusinessPremiseResponse BusinessPremiseResponse { get; set; }
    }
}
