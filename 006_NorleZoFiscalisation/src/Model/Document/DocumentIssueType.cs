namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Paper is value 0 and therefore the default when no issue type is set.
/// </summary>
public enum DocumentIssueType
{
    Paper = 0,
    DigitalReceipt = 1,
    PaperAndDigitalReceipt = 2,
    NotIssued = 3,
}
