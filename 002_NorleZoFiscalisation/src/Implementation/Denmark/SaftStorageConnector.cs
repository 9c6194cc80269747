/*
 * Turns stored documents and audit log entries into Danish SAF-T cash register audit files, either
 * as zip entries written to a caller's stream or as in-memory auditfile objects, and reads such
 * files back from a zip. Both GenerateAuditFile overloads delegate to _GenerateAuditFile. It walks
 * the documents in the order given and starts a new SaftGenerator at a closing change when
 * exporting per closing. Audit log entries are interleaved by time through _PushAuditlogs. One
 * audit log enumerator is consumed across the whole run, so entries already pushed are not
 * revisited.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark;

public class SaftStorageConnector
{
    private readonly IEnumerable<StoredDocument> _documentGetter;
    private readonly IEnumerable<AuditLogEntry> _auditLogGetter;

    private readonly string _userId;
    private readonly FiscalClient _fiscalClient;
    private readonly bool _inCloud;
    private readonly string _certificatePem;
    private readonly bool _exportRawData;
    private readonly int _closingCount;
    public string IdentificationString { get; }

    public SaftStorageConnector(string userId, FiscalClient fiscalClient, bool inCloud, string certificatePem,
        IEnumerable<StoredDocument> documentGetter, IEnumerable<AuditLogEntry> auditLogGetter,
        int closingCount, bool exportRawData = false)
    {
        _userId = userId;
        _certificatePem = certificatePem;
        _fiscalClient = fiscalClient ?? throw new ArgumentNullException(nameof(fiscalClient));
        _inCloud = inCloud;
        _documentGetter = documentGetter ?? throw new ArgumentNullException(nameof(documentGetter));
        _auditLogGetter = auditLogGetter ?? throw new ArgumentNullException(nameof(auditLogGetter));
        _exportRawData = exportRawData;
        _closingCount = closingCount;

        if (string.IsNullOrEmpty(certificatePem))
        {
            throw new ArgumentNullException(nameof(certificatePem));
        }

        // Identification used in entry names: the first company registration number, or else the
        // license consumer id as text when none is found or it is empty.
        IdentificationString = _fiscalClient.CompanyIdentification
            .FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.CompanyRegistrationNumber)
            ?.Identification;
        if (string.IsNullOrEmpty(IdentificationString))
        {
            IdentificationString = _fiscalClient.LicenseConsumerId.ToString();
        }
    }

    public static Dictionary<string, auditfile> GetAuditFilesFromZipStream(Stream zipStream)
    {
        if (zipStream == null)
        {
            throw new ArgumentNullException(nameof(zipStream));
        }

        if (!zipStream.CanRead)
        {
            throw new ArgumentException("Cannot read from stream.", nameof(zipStream));
        }

        using (var zip = new ZipInputStream(zipStream))
        {
            var serializer = new XmlSerializer(typeof(auditfile));
            var returnDictionary = new Dictionary<string, auditfile>();
            ZipEntry entry;
            while ((entry = zip.GetNextEntry()) != null)
            {
                // Directories and non-XML entries are skipped. Each remaining entry is read as one
                // auditfile keyed by its name, and a repeated name makes Dictionary.Add throw.
                if (!entry.IsFile || !entry.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) continue;
                // leaveOpen is true so disposing the reader does not close the zip stream before
                // the next GetNextEntry.
                using (var streamReader = new StreamReader(zip, Encoding.UTF8, true, 512, true))
                {
                    returnDictionary.Add(entry.Name, (auditfile)serializer.Deserialize(streamReader));
                }
            }

            return returnDictionary;
        }
    }

    public void GenerateAuditFile(Stream stream, bool exportFilePerClosing)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (!stream.CanWrite)
        {
            throw new ArgumentException("Stream is not write-able.", nameof(stream));
        }

        var zip = new ZipOutputStream(stream);
        _GenerateAuditFile((saftGenerator, numFiles, fileNum) =>
        {
            // Example name: with per-closing export and a closing count of 5, the second file ends
            // in _2_5.xml; a single combined export always ends in _1_1.xml.
            var entryName =
                $"SAF-T Cash Register_{IdentificationString}_{DateTime.Now:yyyyMMddHHmmss}_{fileNum}_{numFiles}.xml";
            var newEntry = new ZipEntry(entryName) { DateTime = DateTime.Now };
            zip.PutNextEntry(newEntry);
           
            saftGenerator.GenerateAuditFile(zip, TrustedFiscalModuleDenmark.GetTimeZoneInfoForPlatform(_fiscalClient?.PlatformType, _inCloud));

            zip.CloseEntry();
        }, exportFilePerClosing);
        // Clearing IsStreamOwner makes Close finish the zip archive without closing the caller's
        // stream.
        zip.IsStreamOwner = false;
        zip.Close();
    }


    public List<auditfile> GenerateAuditFile(bool exportFilePerClosing)
    {
        List<auditfile> returnList = new List<auditfile>();
        _GenerateAuditFile((saftGenerator, numFiles, fileNum) =>
        {
            returnList.Add(saftGenerator.GenerateAuditFile(
                TrustedFiscalModuleDenmark.GetTimeZoneInfoForPlatform(_fiscalClient?.PlatformType, _inCloud)));
        }, exportFilePerClosing);
        return returnList;
    }

    private void _GenerateAuditFile(Action<SaftGenerator, int, int> generatorAction, bool exportFilePerClosing)
    {
        var saftGenerator = new SaftGenerator(_userId, _inCloud, _fiscalClient, _certificatePem, _exportRawData);
        // Closing identifier of the group being collected; it is set from the first document and
        // replaced at each change.
        var keyStringNum = string.Empty;
        var fileNum = 0;
        using (var auditLogEnumerator = _auditLogGetter.GetEnumerator())
        {
            AuditLogEntry auditLogEntry = null;
            foreach (var storedDocument in _documentGetter)
            {
                if (string.IsNullOrEmpty(keyStringNum))
                {
                    keyStringNum = storedDocument.ClosingIdentifier;
                }

                // The document that starts a new closing is pushed after the closing change is
                // handled, so with per-closing export it goes into the file of its own closing.
                if (storedDocument.ClosingIdentifier != keyStringNum)
                {
                    keyStringNum = storedDocument.ClosingIdentifier;
                    // Audit log entries up to this document's BookDate go to the generator of the
                    // closing that just ended, before that generator is emitted or replaced.
                    _PushAuditlogs(saftGenerator, auditLogEnumerator, ref auditLogEntry, storedDocument);
                    // A closing change with no pushed documents emits nothing, and without
                    // per-closing export the same generator keeps collecting every closing.
                    if (saftGenerator.DocumentsPushed && exportFilePerClosing)
                    {
                        fileNum++;
                        generatorAction(saftGenerator, _closingCount, fileNum);
                        saftGenerator =
                            new SaftGenerator(_userId, _inCloud, _fiscalClient, _certificatePem, _exportRawData);
                    }
                }

                saftGenerator.PushDocument(storedDocument);
            }

            // With no document to compare against, the remaining audit log entries, including a
            // held one, are pushed to the last generator until the enumerator ends or yields null.
            _PushAuditlogs(saftGenerator, auditLogEnumerator, ref auditLogEntry, null);

            if (exportFilePerClosing)
            {
                if (saftGenerator.DocumentsPushed)
                {
                    fileNum++;
                    generatorAction(saftGenerator, _closingCount, fileNum);
                    saftGenerator =
                        new SaftGenerator(_userId, _inCloud, _fiscalClient, _certificatePem, _exportRawData);
                }

                // Per-closing export with no generator that received documents is an error; the
                // single-file branch below runs generatorAction even when there are no documents.
                if (fileNum == 0)
                {
                    throw new KeyNotFoundException("No documents found to generate audit file.");
                }
            }
            else
            {
                generatorAction(saftGenerator, 1, 1);
            }


        }
    }

    private void _PushAuditlogs(SaftGenerator saftGenerator,
        IEnumerator<AuditLogEntry> enumerator, ref AuditLogEntry auditLogEntry, StoredDocument storedDocument)
    {
        // auditLogEntry holds the entry that stopped the previous call. It is pushed at the start
        // of the next call.
        if (auditLogEntry != null)
        {
            saftGenerator.PushAuditLog(auditLogEntry);
            auditLogEntry = null;
        }

        while (enumerator.MoveNext())
        {
            auditLogEntry = enumerator.Current;
            
            // A null entry ends the call without being held; an entry dated after the document's
            // BookDate is kept in auditLogEntry for the next call. Example: with BookDate 10:00,
            // entries at 9:55 and 10:00 are pushed and 10:05 is held.
            if (auditLogEntry == null ||
                (storedDocument != null && auditLogEntry.RecordDateTime > storedDocument.Document.BookDate))
            {
                break;
            }

            saftGenerator.PushAuditLog(auditLogEntry);
            auditLogEntry = null;
        }
    }
}
