namespace NorleZo.Fiscalisation.Implementation.Slovakia;

/// <summary>
/// The codes of one fiscalised receipt: the receipt id eKasa assigned (UID), the signature code (PKP),
/// its check code (OKP), the QR code text and the cash register code (DKP).
/// </summary>
public class ControlCodes
{
    public string Uid { get; set; }
    public string Pkp { get; set; }
    public string Okp { get; set; }
    public string QrCode { get; set; }
    public string DkpCode { get; set; }
}
