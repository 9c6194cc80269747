/*
 * Settings for the TicketBAI integration: QR code, invoice and cancellation URLs, a policy
 * identifier with its hash, a production flag, and values for test client and licence use.
 */
using NorleZo.Fiscalisation.Model.Helper;

namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai;

public class TicketBaiProperties
{
    public UrlStore? QrCodeUrl { get; set; }

    public UrlStore? InvoiceUrl { get; set; }

    public UrlStore? CancelInvoiceUrl { get; set; }

    public string? PolicyId { get; set; }

    public string? PolicyIdHash { get; set; }

    public bool Production { get; set; }

    public string? EmisorNIFTestClient { get; set; }

    public string? RazonSocialTestClient { get; set; }

    public string? DeveloperTestLicense { get; set; }
}
