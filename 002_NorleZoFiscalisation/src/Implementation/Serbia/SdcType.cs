namespace NorleZo.Fiscalisation.Implementation.Serbia;

/// <summary>
/// The sales data controller an invoice is sent to: the tax authority's virtual one (V-SDC) or the
/// electronic one at the client's configured URL (E-SDC).
/// </summary>
public enum SdcType
{
    VSdc,
    ESdc
}
