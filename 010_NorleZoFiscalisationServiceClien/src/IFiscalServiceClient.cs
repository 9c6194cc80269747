using System.Runtime.InteropServices;

namespace NorleZo.Fiscalisation.ServiceClient
{
    /// <summary>
    /// Changing this GUID or the member order breaks COM consumers already bound to the dual
    /// interface.
    /// </summary>
    [Guid("79A4312A-38EC-43F1-A289-74EA7894CA86")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IFiscalServiceClient
    {
        /// <summary>
        /// The HTTP address of the Fiscalisation Service (REST)
        /// </summary>
        string FiscalServiceBaseUrl { get; set; }

        /// <summary>
        /// Gets QR Code from Base64 string data. Consumers can convert this to an image and display it in the fiscal receipt report
        /// </summary>
        /// <param name="data">The base 64 encoded data</param>
        /// <param name="size">The image size in pixels</param>
        /// <returns>A base 64 encoded image of the QR Code</returns>
        string GetQrCodeBase64(string data, int size = 3);


    }
}
