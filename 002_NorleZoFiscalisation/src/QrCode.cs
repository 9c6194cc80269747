/*
 * Turns a text payload into a QR code image with QRCoder and returns it as a Bitmap, writes it to
 * a file, or returns it as a Base64 string. Both output helpers build the image through
 * GenerateQrCode and save it as PNG unless another ImageFormat is passed.
 */
using System;
using System.IO;
using QRCoder;
using System.Drawing;
using System.Drawing.Imaging;

namespace NorleZo.Fiscalisation
{
    public static class QrCode
    {
        public static Bitmap GenerateQrCode(string qrCode, int size = 3)
        {
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            // Error correction level M can recover about 15% of damaged data.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(qrCode, QRCodeGenerator.ECCLevel.M);
            QRCode qrCodeOut = new QRCode(qrCodeData);
            // size is the pixel width of each module, so the image grows linearly with it.
            return qrCodeOut.GetGraphic(size);
        }

        public static void GenerateQrCodeFile(string qrCode, string filename, int size = 3, ImageFormat? imageFormat = null)
        {
            using (FileStream fs = File.Create(filename))
            {
                GenerateQrCode(qrCode, size).Save(fs, imageFormat ?? ImageFormat.Png);
            }
        }

        public static string GenerateQrCodeBase64(string qrCode, int size = 3, ImageFormat? imageFormat = null)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                GenerateQrCode(qrCode, size).Save(ms, imageFormat ?? ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }                                 
        }

    }
}
