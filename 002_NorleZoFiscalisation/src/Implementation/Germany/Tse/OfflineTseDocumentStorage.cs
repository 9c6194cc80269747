/*
 * Pairs a fiscal document with its command type as one storable record.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    public class OfflineTseDocumentStorage
    {
        public string CommandType { get; set; }
        public NorleZo.Fiscalisation.Model.Document.Document Document { get; set; }
    }
}
