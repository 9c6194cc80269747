/*
 * Shape shared by EliseCoreDocument's Issuer and CounterParty; BranchCode is a nullable number,
 * while Branch is text.
 */
namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

public class ImpactParty
{
    public string Vat { get; set; }

    public string RegisteredName { get; set; }

    public string Branch { get; set; }

    public int? BranchCode { get; set; }

    public ImpactAddress Address { get; set; }
}
