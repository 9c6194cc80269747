/*
 * Invoice reply with a Success flag, message and status code, the mark and cancellation mark,
 * identifiers, the issued series, number and date, QR strings and signatures. Every member except
 * Success is nullable, so consumers must handle missing values even when Success is true.
 */
namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

public class ImpactInvoiceResponse
{
    public bool Success { get; set; }

    public string? Message { get; set; }

    public string? StatusCode { get; set; }


    public long? Mark { get; set; }

    public long?  CancellationMark { get; set; }

    public string? Uid { get; set; }

    public string? AuthenticationCode { get; set; }


    public string? MyDataResponse { get; set; }

    public string? Status { get; set; }


    public string? Series { get; set; }

    public string? Number { get; set; }

    public DateTime? DateIssued { get; set; }

    public string? Domain { get; set; }

    public string? Url { get; set; }

    /// <summary>
    /// Ready QR
    /// </summary>
    public string? QrCodeString { get; set; }

    /// <summary>
    /// Additional QR as backup
    /// </summary>
    public string? ErpQrCode { get; set; }


    public string? UniqueId { get; set; }

    public string? InternalId { get; set; }

    public string? Signature { get; set; }
    public string? IntegritySignature { get; set; }
}
