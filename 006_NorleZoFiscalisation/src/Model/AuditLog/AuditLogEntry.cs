using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Model.AuditLog
{
    /// <summary>
    /// Concrete Audit log entry
    /// </summary>
    public class AuditLogEntry : StorageRecord, IEquatable<AuditLogEntry>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditLogEntry"/> class.
        /// </summary>
        public AuditLogEntry()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditLogEntry"/> class.
        /// </summary>
        /// <param name="uniqueClientId">The unique client id.</param>
        /// <param name="auditDateTime">The audit date time.</param>
        /// <param name="logEntryType">Type of the log entry.</param>
        /// <param name="message">The message.</param>
        /// <param name="documentGuid">The document guid.</param>
        /// <param name="user">The user.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="identifier">The identifier.</param>
        public AuditLogEntry(Guid uniqueClientId, DateTime? auditDateTime, LogEntryType logEntryType, string message = "", Guid? documentGuid = null, User user = null, decimal? amount = null, string identifier = "")
        {
            this.UniqueClientId = uniqueClientId;
            // A missing time falls back to local time, not UTC.
            this.RecordDateTime = auditDateTime ?? DateTime.Now;
            this.LogEntryType = logEntryType;
            this.Message = message;
            this.DocumentGuid = documentGuid;
            this.User = user;
            this.Amount = amount;
            this.Identifier = identifier;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditLogEntry"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public AuditLogEntry(Document.Document document)
        {
            // Entry built from a document; the document must not be null.
            this.UniqueClientId = document.UniqueClientId;
            this.RecordDateTime = document.BookDate.DateTime;
            // A document without an audit entry type is logged as Other.
            this.LogEntryType = document.AuditLogEntryType.HasValue ? (LogEntryType)document.AuditLogEntryType : LogEntryType.Other;
            this.Message = document.Notes;
            this.DocumentGuid = document.DocumentGuid;
            this.User = document.User;
            this.Amount = document.Amount;
            this.Identifier = document.Identifier;
        }

        #endregion

        #region Members

        /// <summary>
        /// Unique identifier of this entry. 
        /// Set automatically.
        /// </summary>
        public Guid RecordId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets/Sets identifier of terminal (store/POS combination)
        /// </summary>
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Gets/Sets type of log entry
        /// </summary>
        public LogEntryType LogEntryType { get; set; }

        /// <summary>
        /// Gets/Sets description or message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets/Sets referenced document of log
        /// </summary>
        [JsonProperty (NullValueHandling = NullValueHandling.Ignore)]
        public Guid? DocumentGuid { get; set; }

        /// <summary>
        /// Gets/Sets user
        /// </summary>
        [JsonProperty (NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// Gets/Sets amount
        /// </summary>
        [JsonProperty (NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Gets/Sets referenced item numbers
        /// </summary>
        [JsonProperty (NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the specified other is equal to the current object.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// True if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        public bool Equals(AuditLogEntry other)
        {
            if (other is null)
            {
                return false;
            }

            // Equal RecordIds are enough; otherwise every field must match, including the
            // signature.
            if (other.RecordId == this.RecordId)
            {
                return true;
            }

            return other.UniqueClientId == this.UniqueClientId &&
                   other.RecordDateTime == this.RecordDateTime &&
                   other.LogEntryType == this.LogEntryType && 
                   other.Message == this.Message &&
                   other.Amount == this.Amount &&
                   other.DocumentGuid == this.DocumentGuid &&
                   other.Identifier == this.Identifier &&
                   (other.User?.Equals(this.User) ?? this.User == null) &&
                   other.Signature == this.Signature;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        protected override string GetData()
        {
            // The fields are joined by '_' in a fixed order that SetData reads back by index;
            // changing the order or adding a separator breaks reading stored entries.
            StringBuilder result = new StringBuilder(
                $"{this.RecordId}_{string.Format(this.RecordDateTime.ToString("yyyyMMddHHmmss"))}_{this.LogEntryType}_{this._CheckInvalidChars(this.Message)}");
            // Missing optional values are written as "null" so later fields keep their positions.
            if (this.DocumentGuid.HasValue)
            {
                result.Append("_" + this.DocumentGuid);
            }
            else
            {
                result.Append("_null");
            }

            if (this.User != null)
            {
                // The user JSON is base64 encoded behind "x64" with no colon, so SetData can tell
                // it apart from the old "id:caption" form.
                result.Append("_x64" + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this.User))));
            }
            else
            {
                result.Append("_null");
            }

            if (this.Amount != null)
            {
                // Invariant culture keeps '.' as the decimal separator, e.g. 12.5 becomes "12.50".
                result.Append("_" + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", this.Amount.Value));
            }
            else
            {
                result.Append("_null");
            }

            // The identifier is written only when set, so it is the only field that may be absent.
            if (!string.IsNullOrEmpty(this.Identifier))
            {
                result.Append("_" + this._CheckInvalidChars(this.Identifier));
            }

            return result.ToString();
        }
        
        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">The underscore separated entry data.</param>
        /// <exception cref="ArgumentNullException">Input cannot be null or empty.</exception>
        /// <exception cref="InvalidDataException">No valid auditlog Entry.</exception>
        protected override void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException(nameof(data));
            }
            // Fields that are not base64 encoded must not contain '_', or the index positions
            // shift.
            string[] items = data.Split('_');
            // Backwards compatibility
            if (items.Length == 4)
            {
                // Old entries with four fields have no RecordId; a new one is put in front so the
                // other fields move to indexes 1 to 4.
                var preItems = items.Reverse().ToList();
                preItems.Add(Guid.NewGuid().ToString());
                preItems.Reverse();
                items = preItems.ToArray();
            }

            // A type name with '_' (e.g. SRS_TrainingMode) was split as well: its parts are joined
            // again (the longest defined name), so the fields after it keep their positions.
            for (int parts = items.Length - 3; parts > 1; parts--)
            {
                string typeName = string.Join("_", items, 2, parts);
                if (Enum.IsDefined(typeof(LogEntryType), typeName))
                {
                    items = items.Take(2).Append(typeName).Concat(items.Skip(2 + parts)).ToArray();
                    break;
                }
            }

            // Split always returns at least one item, so this check never throws.
            if (items.Length == 0)
            {
                throw new InvalidDataException("No valid auditlog Entry.");
            }

            if (items.Length > 0)
            {
                this.RecordId = Guid.Parse(items[0]);
            }

            if (items.Length > 1)
            {
                this.RecordDateTime = DateTime.ParseExact(items[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }

            if (items.Length > 2)
            {
                LogEntryType output;
                // An unknown type name becomes Other instead of failing the whole entry.
                if (Enum.TryParse(items[2], out output))
                {
                    this.LogEntryType = output;
                }
                else
                {
                    this.LogEntryType = LogEntryType.Other;
                }
            }

            if (items.Length > 3)
            {
                this.Message = this._GetX64Field(items[3]);
            }

            if (items.Length > 4)
            {
                if (items[4] == "null")
                {
                    this.DocumentGuid = null;
                }
                else
                {
                    this.DocumentGuid = Guid.Parse(items[4]);
                }
            }

            if (items.Length > 5)
            {
                if (items[5] == "null")
                {
                    this.User = null;
                }
                else if (items[5].Contains(":"))
                {
                    // From GF3 format
                    this.User = new User()
                    {
                        Id = items[5].Substring(0, items[5].IndexOf(":")),
                        Caption = items[5].Substring(items[5].IndexOf(":")).Replace(":", "")
                    };
                }
                else if (items[5].StartsWith("x64"))
                {
                    // From GF4 format
                    this.User = JsonConvert.DeserializeObject<User>(Encoding.UTF8.GetString(Convert.FromBase64String(items[5].Substring(3))));
                }
                else
                {
                    this.User = null;
                }
            }

            if (items.Length > 6)
            {
                if (items[6] == "null")
                {
                    this.Amount = null;
                }
                else
                {
                    // A malformed amount throws here and the entry is not read.
                    this.Amount = decimal.Parse(items[6], CultureInfo.InvariantCulture);
                }
            }

            if (items.Length > 7)
            {
                this.Identifier = this._GetX64Field(items[7]);
            }
            else
            {
                // An entry without an identifier is read as an empty string, not null.
                this.Identifier = string.Empty;
            }
        }

        #endregion

        #region private / X64 handling

        /// <summary>
        /// Pattern for invalid character inside messages or identifiers
        /// </summary>
        public const string ValidCharPattern = @"[^\da-zA-Z\(\)\[\]\?!\.\-,;:/&§#%=]+";

        /// <summary>
        /// Check for invalid chars inside message or identifier and do x64 encoding if needed
        /// </summary>
        /// <param name="input">input message or identifier</param>
        /// <returns>string to output in csv value</returns>
        private string _CheckInvalidChars(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            // Base64 output holds no '_', so an encoded field can never split the record.
            if (Regex.IsMatch(input, ValidCharPattern))
            {
                return "x64:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
            }

            return input;
        }

        /// <summary>
        /// Examine, if given text is set as x64 field
        /// e.g. "x64:0987J098DA="
        /// </summary>
        /// <param name="input">Input text</param>
        /// <returns>converted text</returns>
        private string _GetX64Field(string input)
        {
            if (input.StartsWith("x64:"))
            {
                // Only the "x64:" prefix with a colon marks encoded text; other text is returned
                // unchanged.
                return Encoding.UTF8.GetString(Convert.FromBase64String(input.Substring(4)));
            }

            return input;
        }

        #endregion
    }
}
