using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu.NifValidation
{
    /// <summary>
    /// Check character of a Spanish tax number (NIF): DNI (8 digits + letter), NIE (X/Y/Z + 7 digits + letter),
    /// K/L/M (letter + 7 digits + letter) and legal entities (CIF: letter + 7 digits + digit or letter).
    /// </summary>
    public class NifCheck
    {
        private const string DniLetters = "TRWAGMYFPDXBNJZSQVHLCKE";
        private const string CifLetters = "JABCDEFGHI";

        public string Nif { get; private set; }

        public bool Valid { get; private set; }

        public static NifCheck CreateNifCheck(string nif)
        {
            return new NifCheck { Nif = nif, Valid = IsValid(nif?.Trim().ToUpperInvariant()) };
        }

        private static bool IsValid(string nif)
        {
            if (string.IsNullOrEmpty(nif) || nif.Length != 9 || !nif.Substring(1, 7).All(char.IsDigit))
            {
                return false;
            }

            var first = nif[0];
            var control = nif[8];

            // DNI and NIE (X, Y, Z stand for 0, 1, 2)
            if (char.IsDigit(first) || "XYZ".Contains(first))
            {
                var number = "XYZ".IndexOf(first) is var index and >= 0 ? index + nif.Substring(1, 7) : nif.Substring(0, 8);
                return number.All(char.IsDigit) && DniLetters[(int)(long.Parse(number) % 23)] == control;
            }

            // K, L, M: DNI letter over the seven digits
            if ("KLM".Contains(first))
            {
                return DniLetters[int.Parse(nif.Substring(1, 7)) % 23] == control;
            }

            if (!"ABCDEFGHJNPQRSUVW".Contains(first))
            {
                return false;
            }

            // CIF: digits in even places add up, digits in odd places are doubled and their digits added
            var sum = 0;
            for (var i = 1; i <= 7; i++)
            {
                var digit = nif[i] - '0';
                sum += i % 2 == 0 ? digit : (digit * 2) / 10 + (digit * 2) % 10;
            }

            var controlDigit = (10 - sum % 10) % 10;
            if ("PQRSNW".Contains(first))
            {
                return CifLetters[controlDigit] == control;
            }

            if ("ABEH".Contains(first))
            {
                return control - '0' == controlDigit;
            }

            return control - '0' == controlDigit || CifLetters[controlDigit] == control;
        }
    }
}
