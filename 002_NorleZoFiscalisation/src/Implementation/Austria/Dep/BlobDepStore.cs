using System;
using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    #region BlodDepStore
    /// <summary>
    /// Die FinanceOnline DEP (Datenerfassungsprotokoll) Klasse,
    /// die alle Rechnungs und Retourenbelege des freigeschalten (FinanceOnline) Zeitraumes beinhaltet,
    /// aber immer im Speicher repräsentiert wird.
    /// </summary>
    public class BlobDepStore : DepStoreBase
    {
        /// <summary>
        /// Holds a private copy, so later changes to the source stream do not affect reads.
        /// </summary>
        private MemoryStream _memoryStream;

        /// <summary>
        /// Erstellt aus einem Stream eine MemoryStream repräsentation, damit das Stream vor Veränderung geschützt ist.
        /// </summary>
        public BlobDepStore(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            _memoryStream = new MemoryStream();
            // Copies from the source's current position; afterwards the copy's position is at its
            // end, and the read helpers get this stream as it is.
            stream.CopyTo(_memoryStream);
        }

        /// <summary>
        /// Liest alle signierte (nicht Brutto Nachbildungen) Quittungen und gibt den ReceiptLine Record des letzten.
        /// </summary>
        /// <returns>Ist kein Record vorhanden, wird null retourniert. </returns>
        public ReceiptLine ReadLastSignedReceiptLine()
        {
            return ReadLastSignedReceiptLine(_memoryStream);
        }

        /// <summary>
        /// Liest die StartBelegErstellung Line aus der START Zeile
        /// von RKSV FinanceOnlineService Export / RKSV DEP Bruttonachbildung Export
        /// </summary>
        /// <returns>Wenn der DEP-Export nicht vollständig ist retourniert diese Methode null</returns>
        public ReceiptLine ReadFirstReceiptLine()
        {
            return ReadFirstReceiptLine(_memoryStream);
        }

        /// <summary>
        /// Liest die letzte Zeile ein.
        /// </summary>
        public string ReadLastLine()
        {
            return Common.IO.TextLineStream.ReadLastLine(_memoryStream, 0);
        }

        /// <summary>
        /// Gibt die Moglichkeit den ReceiptLine Record des letzten Qittungseintrages zu lesen.
        /// </summary>
        /// <returns>Ist kein Record vorhanden, wird null retourniert. </returns>
        public ReceiptLine ReadLastReceiptLine()
        {
            // Overload for callers that do not need the turnover counter.
            decimal ladenkasseUmsatzzaehler;
            return ReadLastReceiptLine(_memoryStream, out ladenkasseUmsatzzaehler);
        }

        /// <summary>
        /// Gibt die Moglichkeit den ReceiptLine Record des letzten Qittungseintrages zu lesen.
        /// </summary>
        /// <returns>Ist kein Record vorhanden, wird null retourniert. </returns>
        public ReceiptLine ReadLastReceiptLine(out decimal turnoverCounter)
        {
            return ReadLastReceiptLine(_memoryStream, out turnoverCounter);
        }

        /// <summary>
        /// Liest den verwendeten Kassenabschluss Separator aus.
        /// </summary>
        public char? GetCashRegisterCountrySeparator(string storeNumber, string terminalNumber)
        {
            return GetCashRegisterCountrySeparator(_memoryStream, storeNumber, terminalNumber);
        }

        /// <summary>
        /// Liest die Zeilen von hinten nach vorn
        /// </summary>
        /// <param name="lineAction">Aktion die ausgeführt werden soll, wenn false kommt wird abgebrochen.</param>
        public void ReadLinesBackwards(Func<string, bool> lineAction)
        {
            Common.IO.TextLineStream.ReadLinesBackwards(_memoryStream, lineAction);
        }
    }
    #endregion
}
