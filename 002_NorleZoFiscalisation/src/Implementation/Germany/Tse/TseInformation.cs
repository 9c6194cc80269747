using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    /// <summary>
    /// Get-only properties with no constructor, so every instance keeps the default values unless
    /// Newtonsoft.Json fills them during deserialization.
    /// </summary>
    public class TseInformation
    {
        //Amount of open transaction i.e. Transactions not finished for TSE yet.
        public int MaxOpenTransactions { get; }
        //Amount of registered cash register for TSE
        public int MaxRegisteredCashRegister { get; }

        public DateTime CertificateExpirationDate { get; }
        //How many signature left.
        public int RemainingSignatures { get; }
    }

}
