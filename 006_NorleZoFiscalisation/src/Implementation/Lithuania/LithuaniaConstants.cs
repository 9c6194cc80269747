/*
 * Holds a const string; callers embed its value at compile time.
 */
#nullable disable
namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public static class LithuaniaConstants
    {        
        public const string UNIQUE_READABLE_PAYMENT_IDENTIFIER_CASH_MOVEMENT = "CashMovement";
    }
}
#nullable restore
