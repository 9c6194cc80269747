/*
 * Describes one event code row and loads the full table from an embedded semicolon-separated CSV
 * resource, parsed with CsvHelper under fr-FR culture. EventCodes builds a map from numeric code
 * to its rows on first use, and AuditLogEventCodeDictionary builds a map from audit log entry type
 * on top of it, so its lock is always taken before the EventCodes lock. FromEventCode and
 * FromAuditLogEntryType look up these maps and throw KeyNotFoundException when nothing matches.
 * ToString renders a code with its NF203 and NF525 indicators as single letters.
 */
using CsvHelper;
using CsvHelper.Configuration;
using NorleZo.Fiscalisation.Model.AuditLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog.EventCodes
{

    public class EventCodeObject
    {
        public int EventCode { get; set; }
        public string Description { get; set; }
        public EventCodeMandatoryIndicator MandatoryNF203 { get; set; }
        public EventCodeMandatoryIndicator MandatoryNF525 { get; set; }
        public bool Purgeable { get; set; }
        public LogEntryType? AuditLogEntryType { get; set; }

        private static Dictionary<int, List<EventCodeObject>> _eventCodes;
        private static object _lockObject = new object();

        /// <summary>
        /// Loads once under the lock; if the CSV has no data rows, _eventCodes stays null, null is
        /// returned, and the next call tries loading again.
        /// </summary>
        public static Dictionary<int, List<EventCodeObject>> EventCodes()
        {
            lock (_lockObject)
            {
                if (_eventCodes == null)
                {
                    var assembly = typeof(EventCodeObject).Assembly;
                    const string resourceName = "NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog.EventCodes.EventCodes.csv";

                    var records = new List<EventCodeObject>();

                    // GetManifestResourceStream returns null when the resource name is not found,
                    // and the StreamReader constructor then throws ArgumentNullException.
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    using (TextReader textReader = new StreamReader(stream))
                    {
                        var config = new CsvConfiguration(CultureInfo.GetCultureInfo("fr-FR")) { Delimiter = ";" };
                        using var csvReader = new CsvReader(textReader, config);

                        // The first row is read as the header, so GetRecord maps columns to
                        // properties by header name rather than by position.
                        csvReader.Read();
                        csvReader.ReadHeader();

                        while (csvReader.Read())
                        {
                            records.Add(csvReader.GetRecord<EventCodeObject>());
                        }
                    }
                    // Rows sharing a code are grouped in CSV order; two rows with code 10 give one
                    // key whose list has two entries.
                    if (records.Count > 0)
                    {
                        _eventCodes = new Dictionary<int, List<EventCodeObject>>();

                        foreach (var r in records)
                        {
                            if (!_eventCodes.ContainsKey(r.EventCode))
                            {
                                _eventCodes.Add(r.EventCode, []);
                            }
                            _eventCodes[r.EventCode].Add(r);
                        }
                    }
                }
                return _eventCodes;
            }
        }

        private static readonly object _lock = new object();
        private static Dictionary<LogEntryType, EventCodeObject> _auditLogEventCodeDictionary;

        /// <summary>
        /// Built from the rows that carry an audit log entry type; if two rows name the same type,
        /// Dictionary.Add throws ArgumentException.
        /// </summary>
        public static Dictionary<LogEntryType, EventCodeObject> AuditLogEventCodeDictionary()
        {
            lock (_lock)
            {
                if (_auditLogEventCodeDictionary == null)
                {
                    _auditLogEventCodeDictionary = new Dictionary<LogEntryType, EventCodeObject>();

                    foreach (var list in EventCodes().Values)
                    {
                        foreach (var entry in list)
                        {
                            if (entry.AuditLogEntryType != null) 
                            {
                                _auditLogEventCodeDictionary.Add((LogEntryType)entry.AuditLogEntryType, entry);
                            }
                        }
                    }
                }
                // Each call returns a new dictionary, so a caller that adds or removes keys does
                // not change the cached map, although the EventCodeObject instances are shared.
                return _auditLogEventCodeDictionary.ToDictionary();
            }
        }

        public static EventCodeObject FromAuditLogEntryType(LogEntryType logEntryType)
        {
            var mapping = AuditLogEventCodeDictionary();

            if (mapping.ContainsKey(logEntryType))
            {
                return mapping[logEntryType];
            }
            throw new KeyNotFoundException($"Mapping for '{logEntryType}' not found.");
        }

        /// <summary>
        /// Returns the first row for the code, the one that came first in the CSV; each call to
        /// EventCodes takes the lock again.
        /// </summary>
        public static EventCodeObject FromEventCode(int eventCode)
        {
            if (EventCodes().ContainsKey(eventCode))
            {
                return EventCodes()[eventCode][0];
            }
            throw new KeyNotFoundException($"Mapping for '{eventCode}' not found.");
        }

        /// <summary>
        /// Maps each indicator to one letter and NotUsed to a space; any other value throws
        /// NotImplementedException, which ToString then passes on.
        /// </summary>
        public char MandatoryCharConverter(EventCodeMandatoryIndicator indicator)
        {
            switch (indicator)
            {
                case EventCodeMandatoryIndicator.Mandatory: // Mandatory "X"
                    return 'X';
                case EventCodeMandatoryIndicator.MandatoryIfAvailable: // Conditional "C"
                    return 'C';
                case EventCodeMandatoryIndicator.Optional: // Optional "O"
                    return 'O';
                case EventCodeMandatoryIndicator.Information: // Information "I"
                    return 'I';
                case EventCodeMandatoryIndicator.NotUsed:
                    return ' ';
                default:
                    throw new NotImplementedException();
            };
        }

        public override string ToString()
        {
            // With code 90, NF203 Mandatory, NF525 NotUsed, Purgeable false and description
            // "Start", this gives "EC:90|NF203:X|NF525: |Purgeable:False|Start".
            return $"EC:{EventCode}|NF203:{MandatoryCharConverter(MandatoryNF203)}|NF525:{MandatoryCharConverter(MandatoryNF525)}|Purgeable:{Purgeable}|{Description}";
        }
    }

}
