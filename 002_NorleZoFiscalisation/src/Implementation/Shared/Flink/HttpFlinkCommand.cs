/*
 * Builds one printer command as text: a command character, a fixed header, then the added fields
 * in call order, joined by semicolons. Numbers are formatted with the invariant culture, so
 * decimals always use a dot whatever the machine's locale. ToString produces the final line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public class HttpFlinkCommand
    {
        private char _command;
        /// <summary>
        /// Field order matters, since fields are read by position in the semicolon-separated line.
        /// </summary>
        private List<string> _fields = new List<string>();

        public HttpFlinkCommand(char command)
        {
            if (string.IsNullOrEmpty(command.ToString()))
            {
                throw new ArgumentNullException(nameof(command));
            }

            _command = command;
        }

        public void AddField(string field, int? maxLength = null)
        {
            if (!string.IsNullOrEmpty(field))
            {
                // Semicolons are removed because they separate fields. "A;B" becomes "AB" before
                // any truncation.
                field = field.Replace(";", "");
            }

            if (!string.IsNullOrEmpty(field) && maxLength.HasValue && field.Length > maxLength.Value)
            {
                field = field.Substring(0, maxLength.Value);
            }

            // A null field is stored as an empty string so that it still takes its position.
            _fields.Add(field ?? string.Empty);
        }

        public void AddField(decimal field, bool isQuantity = false)
        {
            if (isQuantity)
            {
                // Quantities get three decimals and amounts get two, so 1.5 becomes "1.500" or
                // "1.50".
                _fields.Add(field.ToString("0.000", CultureInfo.InvariantCulture));
            }
            else
            {
                _fields.Add(field.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }

        public void AddField(decimal? field)
        {
            if (field.HasValue)
            {
                _fields.Add(field.Value.ToString("0.00", CultureInfo.InvariantCulture));
            }
            else
            {
                // A missing value still adds an empty field so later fields keep their positions.
                _fields.Add(string.Empty);
            }
        }

        public void AddField(int field)
        {
            _fields.Add(field.ToString("D", CultureInfo.InvariantCulture));
        }

        public void AddField(uint field)
        {
            _fields.Add(field.ToString("D", CultureInfo.InvariantCulture));
        }

        public void AddField(int? field)
        {
            if (field.HasValue)
            {
                _fields.Add(field.Value.ToString("D", CultureInfo.InvariantCulture));
            }
            else
            {
                _fields.Add(string.Empty);
            }
        }

        public override string ToString()
        {
            // Command 'S' with fields "x" and 1.00m yields "S,1,______,_,__;x;1.00".
            return $"{_command},1,______,_,__;{string.Join(";", _fields.ToArray())}";
        }
    }
}
