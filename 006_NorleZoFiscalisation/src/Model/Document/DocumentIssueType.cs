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
    Reverse = 4, // used by Canada
    Copy = 5, // used by Canada
    Duplicate = 6, // used by Canada
}
