/*
 * Builds one f-link command line: a single command character, a fixed prefix, then fields
 * separated by semicolons. The AddField overloads format each value with the invariant culture.
 * Numbers become plain digits and decimals get exactly two places. Nulls become empty fields, so
 * the field positions stay the same.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public class HttpFlinkCommand
    {
        private char _command;
        private List<string> _fields = new List<string>();

        public HttpFlinkCommand(char command)
        {
            if (string.IsNullOrEmpty(command.ToString()))
                throw new ArgumentNullException("command");

            this._command = command;
        }

        /// <summary>
        /// Semicolons are removed first, because they separate fields. Only then is the text cut to
        /// maxLength. For example, "a;bcd" with maxLength 3 becomes "abcd" and then "abc". Null is
        /// stored as an empty field.
        /// </summary>
        public void AddField(string field, int? maxLength = null)
        {
            if (!String.IsNullOrEmpty(field))
                field = field.Replace(";", "");
            if (!String.IsNullOrEmpty(field) && maxLength.HasValue && field.Length > maxLength.Value)
                field = field.Substring(0, maxLength.Value);
            this._fields.Add(field ?? string.Empty);
        }

        public void AddField(decimal field)
        {
            // The "0.00" format always writes two decimal places with a dot, so 2.5m becomes
            // "2.50".
            this._fields.Add(field.ToString("0.00", CultureInfo.InvariantCulture));
        }

        public void AddField(decimal? field)
        {
            if (field != null)
                this._fields.Add(field.Value.ToString("0.00", CultureInfo.InvariantCulture));
            else
                this._fields.Add(String.Empty);
        }

        public void AddField(int field)
        {
            // The "D" format writes plain digits with a leading minus for negatives and no group
            // separators.
            this._fields.Add(field.ToString("D", CultureInfo.InvariantCulture));
        }

        public void AddField(uint field)
        {
            this._fields.Add(field.ToString("D", CultureInfo.InvariantCulture));
        }

        public void AddField(int? field)
        {
            if (field != null)
                this._fields.Add(field.Value.ToString("D", CultureInfo.InvariantCulture));
            else
                this._fields.Add(String.Empty);
        }

        public override string ToString()
        {
            // Command 'S' with fields "abc" and 2.5m gives "S,1,______,_,__;abc;2.50". With no
            // fields, the line ends at the semicolon.
            return $"{_command},1,______,_,__;{string.Join(";", this._fields.ToArray())}";
        }
    }
}
