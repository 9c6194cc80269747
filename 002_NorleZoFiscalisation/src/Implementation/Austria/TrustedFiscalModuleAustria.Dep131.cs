/*
 * Builds a semicolon-separated table of booked documents for a date range. Closed days are read
 * one archive at a time through the caller's zipReader; each archive supplies its documents and
 * the client data of that time. The open day's documents are added, paired with the current
 * client. The documents are filtered by book date and sorted, then expanded lazily through
 * _GetDep131Lines into one row per position. Each value passes through _FormatDep131Value as the
 * rows are written.
 */
using System.Globalization;
using System.Text;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// The Austrian module; this part holds the DEP131 export (the §131 BAO data protocol) that the
    /// local document storage runs for any client.
    /// </summary>
    public partial class TrustedFiscalModuleAustria
    {
        /// <summary>
        /// The header row; its order must match the value array written for each line, or columns
        /// shift under the wrong headers.
        /// </summary>
        private static readonly string[] Dep131Columns =
        {
            nameof(Dep131Line.UniqueClientId), nameof(Dep131Line.DocumentType), nameof(Dep131Line.BookDate), nameof(Dep131Line.StoreNumber),
            nameof(Dep131Line.TerminalNumber), nameof(Dep131Line.DocumentId), nameof(Dep131Line.FiscalDocumentNumber), nameof(Dep131Line.DocumentGuid),
            nameof(Dep131Line.IsTraining), nameof(Dep131Line.PosNumber), nameof(Dep131Line.PositionType), nameof(Dep131Line.ItemId),
            nameof(Dep131Line.ItemCaption), nameof(Dep131Line.Quantity), nameof(Dep131Line.QuantityUnit), nameof(Dep131Line.VatPercent),
            nameof(Dep131Line.NetValue), nameof(Dep131Line.GrossValue)
        };

        /// <summary>
        /// Writes the documents booked between fromDate and tillDate (both inclusive) as a
        /// semicolon separated UTF-8 table with a header row: one line per position (a document
        /// without positions gives one line), ordered by book date. The closed days are read from
        /// the end-of-day archives through zipReader (their documents and the client as it was);
        /// the documents of the open day are given.
        /// </summary>
        public static void GetDep131Protocol(List<string> files, FiscalClient fiscalClient, List<StoredDocument> stillToProcessDocuments, DateTime fromDate, DateTime tillDate,
            Func<string, (List<StoredDocument>, FiscalClient)> zipReader, Stream outputStream)
        {
            if (fiscalClient == null)
            {
                throw new ArgumentNullException(nameof(fiscalClient));
            }

            if (zipReader == null)
            {
                throw new ArgumentNullException(nameof(zipReader));
            }

            if (outputStream == null)
            {
                throw new ArgumentNullException(nameof(outputStream));
            }

            if (fromDate > tillDate)
            {
                throw new ArgumentOutOfRangeException(nameof(fromDate), "fromDate has to be lower or equal than tillDate.");
            }

            var documents = new List<(StoredDocument StoredDocument, FiscalClient Client)>();
            // A null file list or null document list counts as empty. Archives are read in the
            // given order before the filtering below.
            foreach (var file in files ?? new List<string>())
            {
                var (zipDocuments, zipClient) = zipReader(file);
                // When an archive yields no client, its documents are paired with the current
                // client, so StoreNumber and TerminalNumber come from today's settings.
                documents.AddRange((zipDocuments ?? new List<StoredDocument>()).Select(s => (s, zipClient ?? fiscalClient)));
            }

            documents.AddRange((stillToProcessDocuments ?? new List<StoredDocument>()).Select(s => (s, fiscalClient)));

            // Entries with a null StoredDocument or Document are skipped. The range test uses
            // BookDate.DateTime, the local clock value without its offset, against both inclusive
            // bounds. OrderBy is stable: documents with equal book dates keep the order archives
            // first, then open-day documents. Rows are built only as the writer enumerates them.
            var lines = documents
                .Where(w => w.StoredDocument?.Document != null && w.StoredDocument.Document.BookDate.DateTime >= fromDate && w.StoredDocument.Document.BookDate.DateTime <= tillDate)
                .OrderBy(o => o.StoredDocument.Document.BookDate)
                .SelectMany(s => _GetDep131Lines(s.StoredDocument.Document, s.Client));

            // UTF-8 without a byte order mark. leaveOpen is true, so disposing the writer flushes
            // it but leaves the caller's stream open.
            using (var writer = new StreamWriter(outputStream, new UTF8Encoding(false), 4096, true))
            {
                writer.WriteLine(string.Join(";", Dep131Columns));
                foreach (var line in lines)
                {
                    // Values are listed in the same order as Dep131Columns.
                    writer.WriteLine(string.Join(";", new object[]
                    {
                        line.UniqueClientId, line.DocumentType, line.BookDate, line.StoreNumber, line.TerminalNumber, line.DocumentId,
                        line.FiscalDocumentNumber, line.DocumentGuid, line.IsTraining, line.PosNumber, line.PositionType, line.ItemId,
                        line.ItemCaption, line.Quantity, line.QuantityUnit, line.VatPercent, line.NetValue, line.GrossValue
                    }.Select(_FormatDep131Value)));
                }
            }
        }

        private static IEnumerable<Dep131Line> _GetDep131Lines(Document document, FiscalClient client)
        {
            // Fills the fields that repeat on every row of one document; each position row starts
            // from a new instance.
            Dep131Line NewLine() => new Dep131Line
            {
                UniqueClientId = document.UniqueClientId,
                DocumentType = document.DocumentType.ToString(),
                BookDate = document.BookDate.ToString("O", CultureInfo.InvariantCulture),
                StoreNumber = client.StoreNumber,
                TerminalNumber = client.TerminalNumber,
                DocumentId = document.DocumentId,
                FiscalDocumentNumber = document.FiscalDocumentNumber.ToString(CultureInfo.InvariantCulture),
                DocumentGuid = document.DocumentGuid,
                IsTraining = document.IsTraining
            };

            var positions = document.Positions ?? new List<DocumentPositionBase>();
            // A document with no positions, or with null Positions, still gives one row, with all
            // position columns left empty.
            if (positions.Count == 0)
            {
                yield return NewLine();
                yield break;
            }

            foreach (var position in positions)
            {
                var line = NewLine();
                line.PosNumber = position.PositionNumber.ToString(CultureInfo.InvariantCulture);
                line.PositionType = position.Type.ToString();
                // The two type checks are independent. A position that matches neither gets only
                // PosNumber and PositionType; one that matches both gets all columns.
                if (position is DocumentPositionItemBase item)
                {
                    line.ItemId = item.ItemId;
                    line.ItemCaption = item.ItemCaption;
                    line.Quantity = item.Quantity;
                    line.QuantityUnit = item.QuantityUnit?.Id;
                }

                if (position is DocumentPositionVatPosition vatPosition)
                {
                    line.VatPercent = vatPosition.VatPercent;
                    line.NetValue = vatPosition.NetValue;
                    line.GrossValue = vatPosition.GrossValue;
                }

                yield return line;
            }
        }

        /// <summary>
        /// Invariant culture; a text holding the separator, a quote or a line break is quoted.
        /// </summary>
        private static string _FormatDep131Value(object value)
        {
            // IFormattable values use invariant culture, so a decimal 1234.5 is written as 1234.5,
            // not 1234,5. Other values use ToString, and null gives an empty field.
            var text = value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
            // Quotes only when needed and doubles inner quotes: a;b becomes "a;b", and say "hi"
            // becomes "say ""hi""".
            return text.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }
}
