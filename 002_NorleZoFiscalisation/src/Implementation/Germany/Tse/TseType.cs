/*
 * Physical or cloud form of a TSE; Other sits at 999.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    public enum TseType
    {
        SdCard = 1,
        UsbStick = 2,
        Cloud = 3,
        Other = 999
    }
}
