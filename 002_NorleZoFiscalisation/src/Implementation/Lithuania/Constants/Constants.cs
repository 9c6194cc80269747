/*
 * Four fixed segment numbers, 1 through 4, each naming which segment position holds one field.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.Constants
{
    public static class Constants
    {
        public const int SegmentNumberIekaDocumentType = 1;
        public const int SegmentNumberDocumentNumber = 2;
        public const int SegmentNumberIekaDocumentNumber = 3;
        public const int SegmentNumberIekaRequestNr = 4;
    }
}
