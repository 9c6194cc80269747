/*
 * Referenced by EliseCoreDocument.DistributionDetails; carries one nullable internal document id.
 */
namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

public class ImpactDistributionDetails
{
    public string? InternalDocumentId { get; set; }
}
