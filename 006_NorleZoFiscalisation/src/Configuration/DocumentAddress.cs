/*
 * Address with an optional AddressType; null means no type.
 */
namespace NorleZo.Fiscalisation.Configuration
{
    public class DocumentAddress: Address
    {
        public AddressType? AddressType { get; set; }
    }
}
