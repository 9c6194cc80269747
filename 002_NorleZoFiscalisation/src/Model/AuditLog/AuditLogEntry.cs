using Newtonsoft.Json;
using NorleZo.Fiscalisation.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Model.AuditLog
{
    /// <summary>
    /// Defines an audit log entry.
    /// </summary>
    public class AuditLogEntry : StorageRecord, IEquatable<AuditLogEntry>
    {
        #region Constants

        /// <summary>
        /// The valid char pattern for not encoding values.
        /// </summary>
        public const string ValidCharPattern = @"[^\da-zA-Z\(\)\[\]\?!\.\-,;:/&§#%=]+";

        #endregion

        #region Constructors

        public AuditLogEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditLogEntry"/> class.
        /// </summary>
        /// <param name="uniqueClientId">The unique client id.</param>
        /// <param name="auditDateTime">The date time.</param>
        /// <param name="logEntryType">Type of the log entry.</param>
        /// <param name="message">The message.</param>
        /// <param name="documentGuid">The document unique identifier.</param>
        /// <param name="user">The user.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="identifier">The identifier reference.</param>
        public AuditLogEntry(Guid uniqueClientId, DateTime? auditDateTime, LogEntryType logEntryType, string message = "", Guid? documentGuid = default, User user = default, decimal? amount = default, string identifier = "")
        {
            UniqueClientId = uniqueClientId;
            // A missing time defaults to local time. It is stored only to the second, so any
            // sub-second part is lost on a round trip.
            RecordDateTime = auditDateTime ?? DateTime.Now;
            LogEntryType = logEntryType;
            Message = message;
            DocumentGuid = documentGuid;
            User = user;
            Amount = amount;
            Identifier = identifier;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the record unique identifier.
        /// </summary>
        /// <value>
        /// The record unique identifier.
        /// </value>
        public Guid RecordId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the unique client unique identifier.
        /// </summary>
        /// <value>
        /// The unique client unique identifier.
        /// </value>
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Gets or sets the type of the log entry.
        /// </summary>
        /// <value>
        /// The type of the log entry.
        /// </value>
        public LogEntryType LogEntryType { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the document unique identifier.
        /// </summary>
        /// <value>
        /// The document unique identifier.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid? DocumentGuid { get; set; }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        /// <value>
        /// The amount.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }

        #endregion

        #region IEquatable

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(AuditLogEntry other)
        {
            // Entries with the same RecordId count as equal whatever their other fields are.
            // Otherwise every stored field must match.
            if (other == null)
            {
                return false;
            }

            if (other.RecordId == RecordId)
            {
                return true;
            }

            if (other.UniqueClientId != UniqueClientId ||
                other.RecordDateTime != RecordDateTime ||
                other.LogEntryType != LogEntryType ||
                other.Message != Message ||
                other.Signature != Signature ||
                other.Amount != Amount ||
                other.DocumentGuid != DocumentGuid ||
                other.Identifier != Identifier ||
                other.User?.Equals(User) == false)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region StorageRecord implementation

        /// <summary>
        /// Gets the data string.
        /// </summary>
        /// <returns></returns>
        protected override string GetData()
        {
            // Fields are joined with '_' in a fixed order: record id, timestamp to the second,
            // entry type, message, then document guid, user, amount and identifier. SetData reads
            // them back by position, so that order must not change.
            StringBuilder dataBuilder = new StringBuilder($"{RecordId}_{string.Format(RecordDateTime.ToString("yyyyMMddHHmmss"))}_{LogEntryType}_{_CheckInvalidChars(Message)}");

            if (DocumentGuid.HasValue)
            {
                dataBuilder.Append(string.Format($"_{DocumentGuid}"));
            }
            else
            {
                dataBuilder.Append("_null");
            }

            if (User != null)
            {
                // The user is serialized to JSON and then Base64-encoded with the prefix "x64" but
                // no colon. SetData tests for ':' before "x64", so the user field must never
                // contain a colon.
                dataBuilder.Append("_x64" + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(User))));
            }
            else
            {
                dataBuilder.Append("_null");
            }

            if (Amount.HasValue)
            {
                // The amount is written with the invariant culture and two decimals, so 12.345 is
                // stored as "12.35". A locale comma could therefore never be taken for a
                // separator.
                dataBuilder.Append("_" + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", Amount.Value));
            }
            else
            {
                dataBuilder.Append("_null");
            }

            // An empty identifier adds no field at all. SetData treats a missing eighth field as
            // string.Empty, so null and empty both read back as empty.
            if (!string.IsNullOrEmpty(Identifier))
            {
                dataBuilder.Append("_" + _CheckInvalidChars(Identifier));
            }

            return dataBuilder.ToString();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="InvalidDataException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        protected override void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Base64 output never contains '_', so encoded fields split cleanly here.
            string[] dataArray = data.Split('_');

            //Backward compatible fix.
            if (dataArray.Length == 4)
            {
                List<string> dataList = dataArray.Reverse().ToList();

                dataList.Add(Guid.NewGuid().ToString());

                dataList.Reverse();

                dataArray = dataList.ToArray();
            }

            if (dataArray.Length == 0)
            {
                throw new InvalidDataException("No valid auditlog Entry.");
            }

            // first must be the record guid!
            if (dataArray.Length != 0)
            {
                RecordId = Guid.Parse(dataArray[0]);
            }

            if (dataArray.Length > 1)
            {
                RecordDateTime = DateTime.ParseExact(dataArray[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }

            if (dataArray.Length > 2)
            {
                if (Enum.TryParse(dataArray[2], out LogEntryType logEntryType))
                {
                    LogEntryType = logEntryType;
                }
                else
                {
                    // Unknown type names fall back to Other rather than failing the whole entry.
                    LogEntryType = LogEntryType.Other;
                }
            }

            if (dataArray.Length > 3)
            {
                Message = _GetX64Field(dataArray[3]);
            }

            if (dataArray.Length > 4)
            {
                if (dataArray[4] == "null")
                {
                    DocumentGuid = null;
                }
                else
                {
                    DocumentGuid = Guid.Parse(dataArray[4]);
                }
            }

            if (dataArray.Length > 5)
            {
                if (dataArray[5] == "null")
                {
                    User = null;
                }
                else if (dataArray[5].Contains(":"))
                {
                    User = new User() { Id = dataArray[5].Substring(0, dataArray[5].IndexOf(":")), Caption = dataArray[5].Substring(dataArray[5].IndexOf(":")).Replace(":", "") };
                }
                else if (dataArray[5].StartsWith("x64"))
                {
                    User = JsonConvert.DeserializeObject<User>(Encoding.UTF8.GetString(Convert.FromBase64String(dataArray[5].Substring(3))));
                }
                else
                {
                    User = null;
                }
            }

            if (dataArray.Length > 6)
            {
                if (dataArray[6] == "null")
                {
                    Amount = null;
                }
                else
                {
                    Amount = decimal.Parse(dataArray[6], CultureInfo.InvariantCulture);
                }
            }

            if (dataArray.Length > 7)
            {
                Identifier = _GetX64Field(dataArray[7]);
            }
            else
            {
                Identifier = string.Empty;
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// A non-empty value holding any character outside the allowed set (this includes '_' and
        /// spaces) is stored as "x64:" plus Base64 UTF-8. This keeps the '_' separator out of free
        /// text. For example, "a b" becomes "x64:YSBi".
        /// </summary>
        private string _CheckInvalidChars(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            // Check for invalid chars.
            if (Regex.IsMatch(input, ValidCharPattern))
            {
                return "x64:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
            }

            return input;
        }

        /// <summary>
        /// Values without the "x64:" prefix are returned as they are.
        /// </summary>
        private string _GetX64Field(string input)
        {

            if (input.StartsWith("x64:"))
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(input.Substring(4)));
            }

            return input;
        }

        #endregion
    }
}
