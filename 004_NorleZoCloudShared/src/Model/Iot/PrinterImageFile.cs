/*
 * Pairs an image order number with the file's hash as text.
 */
namespace NorleZo.Cloud.Shared.Model.Iot
{
    public class PrinterImageFile
    {
        public int OrderId { get; set; }

        public string FileHash { get; set; }
    }
}
