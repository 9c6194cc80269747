/*
 * Marks an adjustment as a surcharge or a discount, as IFlinkInterface.Discount expects.
 */
namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public enum FlinkDiscountType
    {
        Surcharge,
        Discount
    }
}
