/*
 * Lists transaction states with implicit values Active 0, Cancelled 1, Finished 2.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model
{
    public enum TransactionState
    {
        Active,
        Cancelled,
        Finished,
    }
}
