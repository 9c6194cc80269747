using NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;

namespace NorleZo.Fiscalisation.Implementation.Hungary;

/// <summary>
/// The error of one Adele call and, for document calls, the whole document response.
/// </summary>
public class AdeleResponse
{
    public AdeleResponse(adeleError adeleError, DocumentResponse documentResponse = null)
    {
        AdeleError = adeleError;
        DocumentResponse = documentResponse;
    }

    public adeleError AdeleError { get; }

    public DocumentResponse DocumentResponse { get; }
}
