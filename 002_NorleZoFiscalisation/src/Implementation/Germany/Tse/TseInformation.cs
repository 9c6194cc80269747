using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    /// <summary>
    /// Properties with private setters and no constructor, so every instance keeps the default values unless
    /// Newtonsoft.Json fills them during deserialization.
    /// </summary>
    public class TseInformation
    {
        //Amount of open transaction i.e. Transactions not finished for TSE yet.
        [JsonProperty] public int MaxOpenTransactions { get; private set; }
        //Amount of registered cash register for TSE
        [JsonProperty] public int MaxRegisteredCashRegister { get; private set; }

        [JsonProperty] public DateTime CertificateExpirationDate { get; private set; }
        //How many signature left.
        [JsonProperty] public int RemainingSignatures { get; private set; }
    }

}
