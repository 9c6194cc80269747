/*
 * Result of one eKasa submission, serialized to JSON by SendData and read back by ProcessResponse.
 * HasError and EkasaErrorCode mark failures, while QrCode, Uid and the UUIDs come from a
 * successful reply.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.Communication;

public class SlovakiaResponseProcessResult
{
    public string ResponseUuid { get; set; }
    public string QrCode { get; set; }
    public string RequestUuid { get; set; }
    public DateTimeOffset? ProcessDate { get; set; }
    public string Uid { get; set; }
    public int StatusCode { get; set; }
    public int EkasaErrorCode { get; set; }
    public string XmlResponse { get; set; }
    public bool HasError { get; set; }
}
