/*
 * Settings for the Verifactu integration: SOAP, NIF verification and QR code URLs, an XSD location
 * and a production flag.
 */
using NorleZo.Fiscalisation.Model.Helper;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu;

public class VerifactuProperties
{
    public UrlStore? VerifactuSOAPUrl { get; set; }

    public UrlStore? NIFVerificationUrl { get; set; }

    public UrlStore? QrCodeUrl { get; set; }

    public string? XsdUrl { get; set; }

    public bool Production { get; set; }
}
