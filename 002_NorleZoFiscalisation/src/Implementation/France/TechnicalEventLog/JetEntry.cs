/*
 * Models one technical event log entry as a comma-separated line: event id, event code, background
 * info, operation time, operator, cash register, chaining flag and an optional previous signature.
 * An entry is built either from an audit log entry, whose type is mapped to an event code through
 * EventCodeObject, or by parsing a stored line in SetData. ToString and GetData produce that line,
 * and GetUtf8Data returns its UTF-8 bytes. Setting PreviousSignature keeps SignatureChaining at
 * 'Y' when the signature is non-empty and at 'N' otherwise.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Text;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog.EventCodes;
using static NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog.EventCodes.EventCodeObject;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog
{
    // Jet entry documentation: https://www.impots.gouv.fr/www2/fichiers/documentation/refintech/refintech_exigences.htm#_Toc460332948
    public class JetEntry : StorageRecord
    {
        /// <summary>
        /// Fourteen digits with no separators and a 24-hour clock; SetData parses the same pattern
        /// under the invariant culture.
        /// </summary>
        public const string OPERATIONTIME_DATETIMEFORMAT = "yyyyMMddHHmmss";

        private EventCodeObject _eventCodeObject;
        private string _previousSignature;

        // Empty constructor for serialization
        public JetEntry()
        {
        }

        /// <summary>
        /// An empty cashRegisterId is rejected like a null one; an audit entry type with no mapping
        /// makes FromAuditLogEntryType throw KeyNotFoundException.
        /// </summary>
        public JetEntry(int eventId, string cashRegisterId, AuditLogEntry auditLogEntry, string previousSignature = null)
        {
            if (string.IsNullOrEmpty(cashRegisterId))
            {
                throw new ArgumentNullException(nameof(cashRegisterId));
            }
            if (auditLogEntry == null)
            {
                throw new ArgumentNullException(nameof(auditLogEntry));
            }

            EventId = eventId;
            // RecordDateTime is the local creation time of this entry, while OperationTime below
            // takes the audit entry's own record time.
            base.RecordDateTime = DateTime.Now;

            _eventCodeObject = FromAuditLogEntryType(auditLogEntry.LogEntryType);

            EventCode = _eventCodeObject.EventCode;
            Purgable = _eventCodeObject.Purgeable;
            BackGroundInfo = _RemoveSpecialChars(auditLogEntry.Message);
            OperationTime = ((StorageRecord)auditLogEntry).RecordDateTime;
            // With no user, Id is null and _RemoveSpecialChars passes the null through, so
            // ToString writes an empty operator field.
            OperatorId = _RemoveSpecialChars(auditLogEntry.User?.Id); // System generated event? null-protection for user -> Employed system user
            CashRegisterId = cashRegisterId;
            SignatureChaining = string.IsNullOrEmpty(previousSignature) ? 'N' : 'Y'; // Signature chaining set to 'N' if first signature
            // Null is stored as an empty string so that ToString leaves out the eighth field.
            _previousSignature = previousSignature ?? string.Empty;
        }

        public JetEntry(string jetEntry)
        {
            SetData(jetEntry);
        }

        // Existing fields
        [JsonProperty]
        public int EventId { get; internal set; }

        /// <see href="https://www.impots.gouv.fr/www2/fichiers/documentation/refintech/refintech_exigences.htm#_Toc460332954">Official jet entry documentation v1</see>.
        /// <see href="https://www.impots.gouv.fr/www2/fichiers/documentation/refintech/refintech_exigences.htm#_Toc460332948">Official jet entry documentation v2</see>.
        [JsonProperty]
        public int EventCode { get; private set; } // Gets set when a new message is provided.
        [JsonProperty]
        public string BackGroundInfo { get; private set; }// mandatory Information for traceability of cashreg behavior
        [JsonProperty]
        public DateTime OperationTime { get; private set; } // "Heure" set from the outside.
        [JsonProperty]
        public string OperatorId { get; private set; }
        [JsonProperty]
        public string CashRegisterId { get; private set; }

        // Derived from EventCode
        [JsonProperty]
        public bool Purgable { get; set; }
        [JsonProperty]
        public char SignatureChaining { get; private set; }


        // Record pertinent information to previous jet entry signature
        [JsonProperty]
        public string PreviousSignature
        {
            get { return _previousSignature; }
            // SetData relies on this setter to derive the chaining flag from the parsed signature.
            set { _previousSignature = value; SignatureChaining = string.IsNullOrEmpty(_previousSignature) ? 'N' : 'Y'; }
        }

        public override string ToString()
        {
            // Refuses to produce a line that claims chaining but carries no previous signature,
            // throwing DataException.
            if (SignatureChaining == 'Y' && string.IsNullOrEmpty(PreviousSignature))
            {
                throw new DataException("Previous signature must be set if signature chaining is set to 'Y'");
            }
            // Event id 5, code 90, info "Start", operator "7", register "R1" and no previous
            // signature give "5,90,Start,<14-digit time>,7,R1,N", which is seven fields; a
            // previous signature adds an eighth.
            var result = $"{EventId},{EventCode},{BackGroundInfo},{OperationTime.ToString(OPERATIONTIME_DATETIMEFORMAT)},{OperatorId},{CashRegisterId},{SignatureChaining}";
            if (!string.IsNullOrEmpty(PreviousSignature))
            {
                result += "," + PreviousSignature;
            }
            return result;
        }

        public byte[] GetUtf8Data()
        {
            return Encoding.UTF8.GetBytes(ToString());
        }

        protected override void SetData(string data)
        {
            // Try to convert input to 'jet entry' structure.
            var jetEntryBits = data.Split(',');

            // Accepts eight fields, or seven only when the seventh is "N"; a seven-field line with
            // "Y" fails, as does any extra comma inside a field.
            if ((jetEntryBits.Length != 8) && (jetEntryBits.Length != 7 || jetEntryBits[6] != "N"))
            {
                throw new FormatException("Input jet entry was not in correct format: '" + data + "'");
            }
            try
            {
                // Mandatory 
                EventId = Convert.ToInt32(jetEntryBits[0]);
                EventCode = Convert.ToInt32(jetEntryBits[1]);
                // An unknown code throws KeyNotFoundException here, which the catch below wraps in
                // a FormatException.
                _eventCodeObject = FromEventCode(EventCode);

                // Derived from EventCode
                Purgable = _eventCodeObject.Purgeable;

                BackGroundInfo = jetEntryBits[2];
                OperationTime = DateTime.ParseExact(jetEntryBits[3], OPERATIONTIME_DATETIMEFORMAT, System.Globalization.CultureInfo.InvariantCulture);
                OperatorId = jetEntryBits[4];
                CashRegisterId = jetEntryBits[5];
                // Convert.ToChar throws unless the field is exactly one character long.
                SignatureChaining = Convert.ToChar(jetEntryBits[6]);

                if (jetEntryBits.Length == 8)
                {
                    // The setter recomputes the flag, so an empty eighth field ends as 'N' and a
                    // non-empty one as 'Y', whatever the seventh field said.
                    PreviousSignature = jetEntryBits[7];
                }
            }
            catch (Exception ex)
            {
                throw new FormatException("Input jet entry was not in correct format: '" + data + "'", ex);
            }
        }

        protected override string GetData()
        {
            return ToString();
        }

        // Remove characters that would break the comma separated entry format
        private string _RemoveSpecialChars(string input)
        {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            // "a,b|c" becomes "abc", so the value cannot add fields when the line is split on
            // commas.
            return input.Replace("|", "").Replace(",", "");
        }
    }
}
