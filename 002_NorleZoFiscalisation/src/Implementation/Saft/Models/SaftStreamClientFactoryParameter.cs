/*
 * Collection client factory parameters plus the writer type for a stream client.
 */
namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftStreamClientFactoryParameter : SaftCollectionClientFactoryParameter
    {
        public SaftWriterTypesEnum WriterType { get; set; }
    }
}
