using System;
using System.Text;
using System.Globalization;

namespace NorleZo.Fiscalisation.Model.Hamster
{
    /// <summary>
    /// Class to handle Hamster provider signatures.  
    /// </summary>
    public class HamsterProviderSignatureData
    {
        #region Fields
        public static readonly string Hamster_Identification = "HAMSTER";
        public static readonly string Redeem_Code = "REDEEM";
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor to create the instance inclusive the signature string.
        /// </summary>
        /// <param name="providerSignature">The Hamster signature string.</param>
        /// <exception cref="ArgumentNullException">Thrown if param is null or empty.</exception>
        /// <exception cref="ArgumentException">Thrown if param has wrong format.</exception>
        public HamsterProviderSignatureData(string providerSignature)
        {
            // Whitespace-only input is rejected with the same exception as null or empty input.
            if (string.IsNullOrWhiteSpace(providerSignature))
            {
                throw new ArgumentNullException(nameof(providerSignature));
            }

            // Exactly seven underscore-separated parts are expected; an extra underscore in any
            // part changes the count and fails the check below.
            string[] splittedSignedData = providerSignature.Split('_');

            if (splittedSignedData == null || splittedSignedData.Length != 7)
            {
                throw new ArgumentException("Not valid provider signature data");
            }

            // The original string is kept unchanged, so Signature keeps the sender's casing and
            // spacing even though the parsed fields are normalised.
            Signature = providerSignature;
            // Identification and code type are trimmed and upper-cased so comparisons against the
            // upper-case constants do not depend on the sender's casing.
            Identification = splittedSignedData[0].Trim().ToUpperInvariant();
            CodeType = splittedSignedData[1].Trim().ToUpperInvariant();
            // Any part that fails to parse as a date, decimal or Guid throws a FormatException
            // from the parse call instead of an ArgumentException.
            CreationDate = DateTime.Parse(splittedSignedData[2],CultureInfo.InvariantCulture);
            PaidAmount = decimal.Parse(splittedSignedData[3], CultureInfo.InvariantCulture);
            Id = Guid.Parse(splittedSignedData[4]);
            DocumentGuid = Guid.Parse(splittedSignedData[5]);
            ValidityDate = DateTime.Parse(splittedSignedData[6], CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Constructor to create the instance inclusive the signature string.
        /// </summary>
        /// <param name="identification">Identification</param>
        /// <param name="codeType">Type of Hamster access point.</param>
        /// <param name="creationDate">The creation date</param>
        /// <param name="paidAmount">The amount paid.</param>
        /// <param name="id">The Guid of the Hamster code.</param>
        /// <param name="documentGuid">The Guid fo the Hanster transaction.</param>
        /// <param name="validityDate">The validity date of this Hamster code.</param>
        public HamsterProviderSignatureData(
            string identification,
            string codeType,
            DateTime creationDate,
            decimal paidAmount,
            Guid id,
            Guid documentGuid,
            DateTime validityDate)
        {
            Identification = identification;
            CodeType = codeType;
            CreationDate = creationDate;
            PaidAmount = paidAmount;
            Id = id;
            DocumentGuid = documentGuid;
            ValidityDate = validityDate;
            Signature = GenerateSignature();
        }
        #endregion  
        #region Properties
        /// <summary>
        /// Identification
        /// </summary>
        public string Identification { get; private set; }
        /// <summary>
        /// Type of Hamster access point.
        /// </summary>
        public string CodeType { get; private set; }
        /// <summary>
        /// The creation date
        /// </summary>
        public DateTime CreationDate { get; private set; }
        /// <summary>
        /// The amount paid.
        /// </summary>
        public decimal PaidAmount { get; private set; }
        /// <summary>
        /// The Guid of the Hamster code.
        /// </summary>
        public Guid Id { get; private set; }
        /// <summary>
        /// The Guid fo the Hanster transaction.
        /// </summary>
        public Guid DocumentGuid { get; private set; }
        /// <summary>
        /// The validity date of this Hamster code.
        /// </summary>
        public DateTime ValidityDate { get; private set; }
        /// <summary>
        /// The signature string.
        /// </summary>
        public string Signature { get; private set; }
        #endregion
        #region private methods
        /// <summary>
        /// Fields are joined with underscores in the same order the parsing constructor reads them,
        /// so a signature built here can be split back into seven parts, provided no field itself
        /// contains an underscore.
        /// </summary>
        private string GenerateSignature()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(Identification);
            // The code type is upper-cased here but the identification is not, so the two
            // constructors differ in which parts get normalised.
            ret.Append("_" + CodeType.ToUpper());
            // Invariant culture keeps dates and amounts in one fixed format, matching the
            // invariant parsing in the other constructor.
            ret.Append("_" + CreationDate.ToString(CultureInfo.InvariantCulture));
            ret.Append("_" + PaidAmount.ToString(CultureInfo.InvariantCulture));
            ret.Append($"_{Id}");
            ret.Append($"_{DocumentGuid}");
            ret.Append("_" + ValidityDate.ToString(CultureInfo.InvariantCulture));
            return ret.ToString();
        }
        #endregion
    }
}
