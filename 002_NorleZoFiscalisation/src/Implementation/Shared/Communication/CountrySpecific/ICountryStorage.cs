/*
 * Declares the operations shared by the local and cloud storage for one client: writing a
 * document's file, reading it back and listing files by date or error state. Deleting a document's
 * files and zipping the files for a document number are also covered.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.CountrySpecific
{
    public interface ICountryStorage
    {
        CommunicationStorage CommunicationStorage { get; }
        void DeleteErrorDocuments(Guid documentGuid);
        List<Guid> GetErrorDocuments(bool onlyAsync);
        List<string> GetFileNamesBetween(DateTimeOffset? fromDate, DateTimeOffset? tillDate);
        Stream OpenRead(string file);
        byte[] ReadAllBytes(string file);
        string ReadAllText(string file, out long contentLength);
        string WriteFile(string shortFileName, string content, Document document);
        /// <summary>
        /// Writes a zip of the matching files into the caller's stream and returns how many entries
        /// it added.
        /// </summary>
        int GetStoredFiles(Stream stream, string documentNumber);
    }
}
