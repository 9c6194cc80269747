namespace NorleZo.Fiscalisation.Model.Helper;

/// <summary>
/// DeTarFile takes the implicit value 1; inserting a member before it would shift that value.
/// </summary>
public enum RfFileType
{
    Document = 0,
    DeTarFile
}
