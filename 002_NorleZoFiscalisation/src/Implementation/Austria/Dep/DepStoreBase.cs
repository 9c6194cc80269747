using NorleZo.Common.IO;
using NorleZo.Fiscalisation.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    /// <summary>
    /// This class provides basic functionality for working with a DEP (DERIVED ELECTRONIC REGISTER STORE).
    /// </summary>
    public class DepStoreBase : TextLineStream
    {
        /// <summary>
        /// This method can be used to split a line of a dep store into the compact dep string, the turnover counter and the receipt flag.
        /// </summary>
        /// <param name="depLine">The line of the dep store that should be evaluated.</param>
        /// <param name="turnOverCounter">The turnover counter stored in the dep line (0 if not present).</param>
        /// <param name="receiptFlag">The receipt flag stored in the dep line (empty if not present).</param>
        /// <returns>The compact dep string of the receipt line.</returns>
        public static string EvaluateDepLine(string depLine, out decimal turnOverCounter, out string receiptFlag)
        {
            if (string.IsNullOrEmpty(depLine))
            {
                throw new ArgumentNullException(nameof(depLine));
            }

            // Line breaks are stripped first so a line read with its terminator still matches the
            // pattern and the flag group does not pick up "\r".
            depLine = depLine.Replace("\n", "").Replace("\r", "");

            // Line layout is compact DEP string, then '|', Base64 revenue, then '|', flag; the
            // flag alone may itself contain '|'. Each separator is optional, so a line with no '|'
            // matches with the whole text as the compact string.
            Regex regex = new Regex(@"(?<depline>[^|]*)\|?(?<revenue>[^|]*)?\|?(?<receiptFlag>.+)?");
            Match match = regex.Match(depLine);
            if (match.Success)
            {

                turnOverCounter = 0;
                // The revenue group is optional, so an empty capture still succeeds, and an empty
                // Base64 string decodes to no bytes. An empty capture is skipped, so the counter
                // then stays 0.
                if (match.Groups["revenue"].Success && match.Groups["revenue"].Length > 0)
                {
                    string turnoverCounterValue = Encoding.UTF8.GetString(Convert.FromBase64String(match.Groups["revenue"].Value));
                    // de-AT uses ',' as decimal separator, matching the writer, so "1234,50"
                    // parses back to 1234.50; parsing with another culture would misread stored
                    // values.
                    turnOverCounter = Convert.ToDecimal(turnoverCounterValue, new CultureInfo("de-AT", false));
                }

                if (match.Groups["receiptFlag"].Success)
                {
                    receiptFlag = match.Groups["receiptFlag"].Value;
                }
                else
                {
                    receiptFlag = "";
                }

                if (!match.Groups["depline"].Success)
                {
                    throw new FormatException("depLine has not the correct format.");
                }

                return match.Groups["depline"].Value;
            }

            throw new FormatException("depLine has not the correct format.");
        }

        /// <summary>
        /// This method can be used to store a receipt line to a depStore.
        ///
        /// NOTE: In the normal implementation this method is called by the trusted fiscal module. The trusted fiscal module
        /// also decides which depStore to use based on the configuration. So this method is usually called via the trusted fiscal module.
        /// </summary>
        /// <param name="depStoreStream">Stream to the dep store that should be used.</param>
        /// <param name="receiptLine">The receiptline itself.</param>
        /// <param name="turnoverCounterValue"> The turnover counter that should be stored.
        /// See: https://www.bmf.gv.at/steuern/kasse/technischeanforderungenantrag/technische-anforderungen-zum-antrag.html (at the end of the page there is an explanation for the turnover counter)
        /// </param>
        public static void StoreReceiptLine(Stream depStoreStream, ReceiptLine receiptLine, decimal turnoverCounterValue, string receiptFlag = "")
        {
            if (depStoreStream == null)
            {
                throw new ArgumentNullException(nameof(depStoreStream));
            }

            if (receiptLine == null)
            {
                throw new ArgumentNullException(nameof(receiptLine));
            }

            if (!depStoreStream.CanWrite)
            {
                throw new InvalidOperationException("Cannot write to dep store stream (not writeable).");
            }

            // Revenue is rounded to 2 places, formatted in de-AT, then UTF-8 and Base64 encoded:
            // 1234.567 becomes "1234,57" before encoding. The reader in EvaluateDepLine must use
            // the same culture.
            var counter = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToString(Math.Round(turnoverCounterValue, 2), new CultureInfo("de-AT", false))));
            // Both separators are always written, so a line without a flag ends in '|' and reads
            // back with an empty flag.
            StoreReceiptLine(depStoreStream, $"{receiptLine.ToCompactDepString()}|{counter}|{receiptFlag}");
        }

        /// <summary>
        /// This method can be used to store a NorleZo DEP Line to a depStore.
        /// This method allows to store other encoding like tlv.
        /// </summary>
        /// <param name="depStoreStream">>Stream to the dep store that should be used.</param>
        /// <param name="norleZoDepLine">The NorleZo DEP Line</param>
        public static void StoreReceiptLine(Stream depStoreStream, string norleZoDepLine)
        {
            if (depStoreStream == null)
            {
                throw new ArgumentNullException(nameof(depStoreStream));
            }

            if (string.IsNullOrEmpty(norleZoDepLine))
            {
                throw new ArgumentNullException(nameof(norleZoDepLine));
            }

            if (!depStoreStream.CanWrite)
            {
                throw new InvalidOperationException("Cannot write to dep store stream (not writeable).");
            }

            // The writer owns the stream here; disposing it also closes depStoreStream, so the
            // caller cannot reuse the stream after one line.
            using (var depStoreStreamWriter = new StreamWriter(depStoreStream, Encoding.UTF8))
            {
                // WriteLine appends the platform newline; the readers rely on one receipt per
                // line.
                depStoreStreamWriter.WriteLine(norleZoDepLine);
            }
        }

        /// <summary>
        /// This method can be used to get all dep lines of a dep store.
        /// </summary>
        /// <param name="depStoreStream">Stream to the dep store that should be used.</param>
        /// <returns>All dep lines of a dep store.</returns>
        protected List<ReceiptLine> ReadReceiptLines(Stream depStoreStream)
        {
            if (depStoreStream == null)
            {
                throw new ArgumentNullException(nameof(depStoreStream));
            }

            List<ReceiptLine> receiptLines = new List<ReceiptLine>();
            // Disposing the reader closes depStoreStream as well.
            using (var depReader = new StreamReader(depStoreStream))
            {
                string line;
                // Reading stops at the first empty line, so lines after a blank line are never
                // returned.
                while (!string.IsNullOrEmpty((line = depReader.ReadLine())))
                {
                    receiptLines.Add(new ReceiptLine(line));
                }
            }
            return receiptLines;
        }

        /// <summary>
        /// This method can be used to get the first dep line of a dep store.
        /// </summary>
        /// <param name="depStoreStream">Stream to the dep store that should be used.</param>
        /// <returns>The first dep line of a dep store.</returns>
        protected ReceiptLine ReadFirstReceiptLine(Stream depStoreStream)
        {
            if (depStoreStream == null)
            {
                throw new ArgumentNullException(nameof(depStoreStream));
            }

            // Unlike the other readers, the raw line goes to ReceiptLine without EvaluateDepLine,
            // so the counter and flag parts stay in the text passed to ReceiptLine.
            return new ReceiptLine(TextLineStream.ReadFirstLine(depStoreStream));
        }

        /// <summary>
        /// This method can be used to get the last dep line of a dep store.
        /// </summary>
        /// <param name="depStoreStream">Stream to the dep store that should be used.</param>
        /// <returns>The last dep line of a dep store.</returns>
        protected ReceiptLine ReadLastReceiptLine(Stream depStoreStream, out decimal turnoverCounter)
        {
            if (depStoreStream == null)
            {
                throw new ArgumentNullException(nameof(depStoreStream));
            }

            // On an empty store the line is empty and EvaluateDepLine throws
            // ArgumentNullException.
            var line = ReadLastLine(depStoreStream, 0);
            return new ReceiptLine(EvaluateDepLine(line, out turnoverCounter, out string receiptFlag), receiptFlag, true);
            
        }

        /// <summary>
        /// This method can be used to get the last signed dep line of a dep store.
        /// </summary>
        /// <param name="depStoreStream">Stream to the dep store that should be used.</param>
        /// <returns>The last signed dep line of a dep store.</returns>
        protected ReceiptLine ReadLastSignedReceiptLine(Stream depStoreStream)
        {
            if (depStoreStream == null)
            {
                throw new ArgumentNullException(nameof(depStoreStream));
            }

            ReceiptLine lastSignedReceiptLine = null;

            // Read the lines starting from the last one until a signed line is found
            ReadLinesBackwards(depStoreStream, (line) =>
            {
                // The variable is only set for a signed line, so if no signed line exists it
                // stays null.
                var currentLine = new ReceiptLine(EvaluateDepLine(line, out decimal _, out string receiptFlag), receiptFlag, true);
                // Returning true stops the backward scan at the newest line with a valid
                // signature.
                if (currentLine.SignatureValid)
                {
                    lastSignedReceiptLine = currentLine;
                    return true;
                }
                return false;
            });

            return lastSignedReceiptLine;
        }

        /// <summary>
        /// This method can be used to get the first unsigned signed dep line of a dep store.
        /// </summary>
        /// <param name="depStoreStream">Stream to the dep store that should be used.</param>
        /// <returns>The first unsigned signed dep line of a dep store.</returns>
        protected ReceiptLine ReadFirstUnsignedReceiptLine(Stream depStoreStream)
        {
            ReceiptLine firstUnsignedReceiptLine = null;
            ReceiptLine lastLine = null;
            // Read the lines starting from the last one until a signed line is found
            ReadLinesBackwards(depStoreStream, (line) =>
            {
                // The raw line is used here, without EvaluateDepLine splitting off counter and
                // flag.
                var currentLine = new ReceiptLine(line);
                // Walking backwards, each unsigned line replaces the previous candidate, so the
                // one kept when a signed line is hit is the oldest unsigned line after it.
                if (!currentLine.SignatureValid)
                {
                    lastLine = currentLine;
                    return false;
                }
                else
                {
                    // If the newest line is signed, lastLine is still null and null is returned.
                    firstUnsignedReceiptLine = lastLine;
                    return true;
                }
            });
            // If no signed line is found the callback never returns true, so the oldest unsigned
            // line visited is returned.
            return firstUnsignedReceiptLine ?? lastLine;
        }

        /// <summary>
        /// Determines from the last receipt line of the dep store which separator the cash register id uses.
        /// Returns null for the standard separator '/' or an empty dep store, '-' for the alternative separator.
        /// </summary>
        /// <param name="depStoreStream">>Stream to the dep store that should be used.</param>
        /// <param name="storeNumber">The store number of the cash register.</param>
        /// <param name="terminalNumber">The terminal number of the cash register</param>
        /// <exception cref="NotImplementedException"></exception>
        protected char? GetCashRegisterCountrySeparator(Stream depStoreStream, string storeNumber, string terminalNumber)
        {
            // An absent or empty store means no identifier has been written yet, so the standard
            // separator applies.
            if (depStoreStream == null || depStoreStream.Length == 0)
            {
                return null;
            }

            // read the last line
            string lastDepLine = ReadLastLine(depStoreStream, 0);
            if (string.IsNullOrEmpty(lastDepLine))
            {
                return null;
            }

            // the last line exists create a receiptline object
            ReceiptLine lastReceiptLine = new ReceiptLine(lastDepLine);

            // The id is rebuilt with each known separator and compared with the stored one; only
            // '/' and '-' are recognised.
            if (lastReceiptLine.CashRegisterId == TrustedFiscalModuleBase.GetUniqueCashRegisterId(storeNumber, terminalNumber, '/'))
            {
                return null;
            }
            else if (lastReceiptLine.CashRegisterId == TrustedFiscalModuleBase.GetUniqueCashRegisterId(storeNumber, terminalNumber, '-'))
            {
                return '-';
            }
            else
            {
                // Any other stored id, including one from a different store or terminal number,
                // ends here.
                throw new NotImplementedException("Other country separator than '-' and '/' not supported.");
            }

        }
    }
}
