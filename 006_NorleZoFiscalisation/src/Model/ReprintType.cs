namespace NorleZo.Fiscalisation.Model;

/// <summary>
/// Reproduction is value 0, so an unset reprint type defaults to it.
/// </summary>
public enum ReprintType
{
    Reproduction = 0,
    Duplicate = 1
}
