/*
 * Attached through EliseCoreDocument.AdditionalDetails: accounting e-mail addresses, a
 * transmission method string, and a flag that is false unless set.
 */
namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

public class ImpactAdditionalDetails
{
    /// <summary>
    /// AccountingDepartmentEmails.
    /// </summary>
    public List<string> AccountingDepartmentEmails { get; set; }

    /// <summary>
    /// TransmissionMethod.
    /// </summary>
    public string TransmissionMethod { get; set; }

    /// <summary>
    /// AvoidEmailGrouping.
    /// </summary>
    public bool AvoidEmailGrouping { get; set; }
}
