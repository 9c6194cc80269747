using System.Runtime.InteropServices;

namespace NorleZo.Fiscalisation.ServiceClient
{
    /// <summary>
    /// Client for the fiscal service.
    /// </summary>
    [Guid("79A4312A-38EC-43F1-A289-74EA7894CA86")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IFiscalServiceClient
    {
        /// <summary>
        ///  Service base URL.
        /// </summary>
        string FiscalServiceBaseUrl { get; set; }

        /// <summary>
        /// Builds QR code for signed document.
        /// </summary>
        /// <param name="data"> JSON UTF8 string data</param>
        /// <param name="size"> Size of the QR code</param>
        /// <returns> QR code string in base64 format</returns>
        string GetQrCodeBase64(string data, int size = 3);
    }
}
