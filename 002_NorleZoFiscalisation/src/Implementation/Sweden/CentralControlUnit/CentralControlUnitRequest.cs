/*
 * Carries one registration call: the organization and cash register ids that form the post path,
 * the gross amount and tax positions, and the refund and reprint flags that set the sign and
 * document type sent.
 */
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;

public class CentralControlUnitRequest
{
    public string OrganizationId { get; set; }
    public string UniqueCashRegisterId { get; set; }
    public decimal GrossAmount { get; set; }
    public DateTimeOffset BookDate { get; set; }
    public int DocumentNumber { get; set; }
    public Guid DocumentGuid { get; set; }
    public bool Refund { get; set; }
    public DocumentType DocumentType { get; set; }
    public List<DocumentTaxPosition> TaxPositions { get; set; }
    public bool Reprint { get; set; }
}
