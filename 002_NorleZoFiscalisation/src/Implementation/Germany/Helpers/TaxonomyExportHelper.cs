/*
 * Builds a taxonomy file store from an exported zip archive, and later writes that store's cash
 * point closings out as a CSV zip. GetClientAndProcessZipFile gets the fiscal client either from
 * the archive or from a separate JSON file and applies any VAT and tax number overrides. It then
 * passes each document entry, in book-date order, through a TaxonomyGenerator. ExportTaxonomyToCsv
 * reads the closings back for a client id and a date range. Both public methods open the store
 * with the same settings over the given export path.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Helpers;

using System;
using Configuration;
using Entities;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Model.Document;
using System.IO;
using System.Linq;
using Taxonomy;

public static class TaxonomyExportHelper
{
    /// <summary>
    /// Creates Taxonomy files from zip file
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="zipFileName"></param>
    /// <param name="fiscalClientFileName"></param>
    /// <param name="taxonomyExportPath"></param>
    /// <param name="overrideVatNumber">Override german VAT number for multiclient delivery</param>
    /// <param name="overrideTaxNumber">Override german tax number for multiclient delivery</param>
    /// <returns>UniqueClientId</returns>
    public static Guid GetClientAndProcessZipFile(ILogger logger, string zipFileName, string taxonomyExportPath, string fiscalClientFileName = null, string overrideVatNumber = null, string overrideTaxNumber = null)
    {
        if (string.IsNullOrWhiteSpace(zipFileName))
        {
            throw new ArgumentNullException("zipFileName");
        }

        if (string.IsNullOrWhiteSpace(taxonomyExportPath))
        {
            throw new ArgumentNullException("taxonomyExportPath");
        }

        // Missing folders are created up front, so the file store and the CSV zip can write into a
        // path that did not exist before the call.
        if (!Directory.Exists(taxonomyExportPath))
        {
            Directory.CreateDirectory(taxonomyExportPath);
        }

        // The client comes from the archive only when no separate file name is given; when a file
        // name is passed, the archive's own client entry is not read.
        FiscalClient fiscalClient = null;

        // either from the zip file
        if (string.IsNullOrWhiteSpace(fiscalClientFileName))
        {
            fiscalClient = _GetFiscalClientFromZip(logger, zipFileName);
        }
        // or from the provided file
        else
        {
            fiscalClient = _GetFiscalClientFromFile(fiscalClientFileName);
        }

        // Either source can yield null, for instance when the JSON content is the literal null. A
        // missing client stops the run before any document is processed.
        if (fiscalClient == null)
        {
            throw new ArgumentException("Cannot create FiscalClient");
        }

        // An override replaces the Identification of the first company identification of the
        // matching type. First throws InvalidOperationException when the client has no entry of
        // that type, so an override needs that type to be present.
        if (!string.IsNullOrWhiteSpace(overrideVatNumber))
        {
            fiscalClient.CompanyIdentification.First(s => s.Type == CompanyIdentification.IdentificationType.VatNumber).Identification = overrideVatNumber;
        }

        if (!string.IsNullOrWhiteSpace(overrideTaxNumber))
        {
            fiscalClient.CompanyIdentification.First(s => s.Type == CompanyIdentification.IdentificationType.TaxNumber).Identification = overrideTaxNumber;
        }

        return _ProcessZipFile(logger, zipFileName, fiscalClient, taxonomyExportPath);
    }

    /// <summary>
    /// Exports data to csv and TaxonomyCSVExport.zip file created into taxonomyExportPath
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="taxonomyExportPath"></param>
    /// <param name="fiscalClientClientId"></param>
    /// <param name="startDate"></param>
    /// <param name="endDate"></param>
    public static void ExportTaxonomyToCsv(ILogger logger, string taxonomyExportPath, Guid fiscalClientClientId, DateTime? startDate = null, DateTime? endDate = null)
    {
        if (string.IsNullOrWhiteSpace(taxonomyExportPath))
        {
            throw new ArgumentNullException("taxonomyExportPath");
        }

        if (fiscalClientClientId == Guid.Empty)
        {
            throw new ArgumentNullException("fiscalClientClientId");
        }

        // set filtering of the export
        startDate = startDate ?? new DateTime(2020, 1, 1);
        // When no bounds are given, the range runs from a fixed start set in the code to five days
        // after the current local time.
        endDate = endDate ?? DateTime.Now.AddDays(5);

        var fileStore = _GetTaxonomyFileStore(logger, taxonomyExportPath);
        var closings = fileStore.LoadCashPointClosings(fiscalClientClientId, startDate.Value, endDate.Value);

        var csvExport = new CsvExport(logger);

        // File.Create overwrites any earlier TaxonomyCSVExport.zip in the folder. Disposing the
        // ZipOutputStream at the end of the using block finishes the archive and closes the file.
        using (var zipStream = new ZipOutputStream(File.Create(Path.Combine(taxonomyExportPath, "TaxonomyCSVExport.zip"))))
        {
            csvExport.ExportToZipStream(closings, zipStream, string.Empty);
        }
    }

    private static Guid _ProcessZipFile(ILogger logger, string zipFileName, FiscalClient fiscalClient, string taxonomyExportPath)
    {
        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        if (string.IsNullOrWhiteSpace(zipFileName))
        {
            throw new ArgumentNullException("zipFileName");
        }

        if (fiscalClient == null)
        {
            throw new ArgumentNullException("fiscalClient");
        }

        var zipFile = ZipFileExtended.Open(zipFileName, logger);
        var entryList = zipFile.GetEntries();

        // Only entries whose names contain ".document." are read. Each one is deserialized as a
        // Document and given the client resolved above, replacing whatever client it carried.
        var documentList = entryList
            .Where(w => w.Contains(".document."))
            .Select(entryName =>
            {
            var document = zipFile.GetJsonEntry<Document>(entryName, null);
            document.FiscalClient = fiscalClient;
                return document;
            })
            .ToList();

        var fileStore = _GetTaxonomyFileStore(logger, taxonomyExportPath);

        var generator = new TaxonomyGenerator(logger, fiscalClient, fileStore, null);
        // This count uses the same filter again, so it equals the number of loaded documents; it
        // is used only in progress messages.
        var recordCount = entryList.Count(w => w.Contains(".document."));
        var counter = 0;

        // Documents are stored in ascending BookDate order, whatever their order in the archive.
        // OrderBy is stable, so documents with equal dates keep their archive order.
        foreach (var document in documentList.OrderBy(o => o.BookDate))
        {
            // The cash register id is built from the client's store and terminal numbers with '-'
            // as separator, and the same id is passed with every document.
            generator.StoreDocument(document, false,
                TrustedFiscalModuleBase.GetUniqueCashRegisterId(fiscalClient.StoreNumber, fiscalClient.TerminalNumber, '-'));

            counter++;

            // Progress is logged at debug level after every tenth document. With 35 documents,
            // messages appear at 10, 20 and 30, and the last five are not reported.
            if (counter % 10 == 0)
            {
                logger.LogDebug($"Processed {counter} of {recordCount} entries.");
            }
        }

        // The returned UniqueClientId is the value that ExportTaxonomyToCsv expects as its client
        // id.
        return fiscalClient.UniqueClientId;
    }

    private static TaxonomyFileStore _GetTaxonomyFileStore(ILogger logger, string taxonomyExportPath)
    {
        // Compression is switched on and the store is rooted at the export path. Both public
        // methods call this, so they use the same store settings.
        var config = new TaxonomyFileStoreConfiguration()
        {
            Compress = true,
            LocalStorePath = taxonomyExportPath
        };

        return new TaxonomyFileStore(logger, config, true);
    }

    private static FiscalClient _GetFiscalClientFromZip(ILogger logger, string zipFilePath)
    {
        var zipFile = ZipFileExtended.Open(zipFilePath, logger);
        var entryList = zipFile.GetEntries();
        // The client entry is the first entry whose name contains "fiscalclient", matched
        // case-sensitively. First throws InvalidOperationException when no entry matches.
        var fiscalClient = zipFile.GetJsonEntry<FiscalClient>(entryList.First(f => f.Contains("fiscalclient")), null);

        return fiscalClient;
    }

    private static FiscalClient _GetFiscalClientFromFile(string filePath)
    {
        // A blank path, a missing file and blank content each throw an ArgumentException, or a
        // type derived from it, before any deserialization.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentNullException("filePath");
        }

        if (!File.Exists(filePath))
        {
            throw new ArgumentException("File " + filePath + " does not exists");
        }

        var content = File.ReadAllText(filePath);
        if (string.IsNullOrWhiteSpace(content))
        {
            throw new ArgumentException("File " + filePath + " is empty");
        }

        // The file is read with the serializer settings that FiscalModuleManagement provides for
        // fiscal clients, so its JSON must match those settings.
        return Newtonsoft.Json.JsonConvert.DeserializeObject<FiscalClient>(content, FiscalModuleManagement.GetFiscalClientJsonSerializerSettings());
    }
}
