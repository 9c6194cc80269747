/*
 * Whether a return may reference several sales or just one.
 */
namespace NorleZo.Fiscalisation.Implementation
{
    public enum ReturnReferenceBehavior
    {
        Multiple,
        Single,
    }
}
