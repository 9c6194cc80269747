using System.Text;

namespace NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage
{
    /// <summary>
    /// A NorleZo receipt id: the client's global short id followed by the receipt counter in four
    /// base62 digits (0-9, A-Z, a-z), the part printed on the receipt.
    /// </summary>
    public class NorleZoReceiptId
    {
        private const string Base62Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        private const int CounterDigits = 4;

        public NorleZoReceiptId(string globalClientShortId, uint counter)
        {
            if (string.IsNullOrEmpty(globalClientShortId))
            {
                throw new ArgumentNullException(nameof(globalClientShortId));
            }

            GlobalClientShortId = globalClientShortId;
            Counter = counter;
        }

        public string GlobalClientShortId { get; }

        public uint Counter { get; }

        public string Id => GlobalClientShortId + ToBase62(Counter).PadLeft(CounterDigits, '0');

        public override string ToString() => Id;

        private static string ToBase62(uint value)
        {
            var digits = new StringBuilder();
            do
            {
                digits.Insert(0, Base62Digits[(int)(value % 62)]);
                value /= 62;
            }
            while (value > 0);

            return digits.ToString();
        }
    }
}
