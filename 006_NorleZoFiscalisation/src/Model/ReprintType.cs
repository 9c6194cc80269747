namespace NorleZo.Fiscalisation.Model;

/// <summary>
/// Reproduction is value 0, so an unset reprint type defaults to it.
/// </summary>
public enum ReprintType
{
    Reproduction = 0,
    Duplicate = 1,
    Copy = 2, // used by Lithuania
    None = 3, // used by Lithuania
    TestDocument = 4, // used by Slovakia
    Customer = 5, // used by Canada
    Merchant = 6, // used by Canada
}
