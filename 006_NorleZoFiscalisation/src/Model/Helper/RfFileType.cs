namespace NorleZo.Fiscalisation.Model.Helper;

/// <summary>
/// DeTarFile takes the implicit value 1; inserting a member before it would shift that value.
/// </summary>
public enum RfFileType
{
    Document = 0,
    DeTarFile,

    // Named by the code but declared in no copy of this enum; numbered after the existing members.
    EndOfDayDocument = 2,
    CashpointClosing = 3, // used by Germany
}
