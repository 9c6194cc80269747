namespace NorleZo.Fiscalisation.Model.Document;

public enum DocumentLevel
{
    /// <summary>
    /// Level at the document
    /// </summary>
    Header = 0,
    /// <summary>
    /// Level at the document positions (e.g. item, SubItem)
    /// </summary>
    Position = 1,
    /// <summary>
    /// Level at the payment level
    /// </summary>
    Payment = 2,
    /// <summary>
    /// Level of the whole document or transaction (e.g. the fiscal module's own checks)
    /// </summary>
    Document = 3,

    // Named by the code but declared in no copy of this enum; numbered after the existing members.
    Transaction = 4,
    BusinessValidation = 5, // used by Norway
}
