/*
 * Wraps the ImpactPaymentMethod list behind EliseCoreDocument.PaymentDetails.
 */
namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

public class ImpactPaymentDetails
{
    public List<ImpactPaymentMethod> PaymentMethods { get; set; }
}
