/*
 * Declares device classes with only empty constructors and no state; none inherits from
 * SmartcardBase.
 */
using System.Collections.Concurrent;

using NorleZo.Cloud.AzureBlob;

namespace NorleZo.Fiscalisation.Implementation.Austria.Smartcard
{
    public class ATrustCard
    {
        public ATrustCard()
        {
        }
    }

    /// <summary>
    /// Without an access modifier this class is internal, like PrimeSignCard and PrimeSignHSM.
    /// </summary>
    class ATrustHsm
    {
        public ATrustHsm()
        {
        }
    }

    class PrimeSignCard
    {
        public PrimeSignCard()
        {
        }
    }

    class PrimeSignHSM
    {
        public PrimeSignHSM()
        {
        }
    }
    public class SmartcardBase
    {
        public SmartcardBase()
        {
        }
    }

}
