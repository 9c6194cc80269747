/*
 * Carries one document as an untyped object, together with its document type and an optional item
 * type that may be null.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka
{
    using NorleZo.Fiscalisation.Implementation.Lithuania.Model;

    internal class IekaAuthorityCommunicationTransferData
    {
        public object IekaDocument { get; set; }

        public IekaDocumentType IekaDocumentType { get; set; }

        public IEkaItemType? IekaItemType { get; set; }
    }
}
