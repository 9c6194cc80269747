/*
 * Persists grand totals as JSON files in one directory: identifiers.json maps each identifier to
 * its configuration, and one file per identifier holds its GrandTotal. The base class does all
 * locking and validation and calls these overrides. The constructor creates the directory and
 * reloads the identifier map into the shared _identifiers dictionary.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;
using System;
using System.Collections.Generic;
using System.IO;


namespace NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;

public class FileGrandTotalStorage : GrandTotalStorageBase
{
    private readonly string _basePath;

    private const string IDENTIFIERS_FILE_NAME = "identifiers.json";

    public FileGrandTotalStorage(string basePath, ILogger<GrandTotalStorageBase> logger) : base(logger)
    {
        if(string.IsNullOrEmpty(basePath))
        {
            throw new ArgumentNullException(nameof(basePath), "Base path cannot be null or empty.");
        }
        _basePath = basePath;

        // Ensure the directory exists
        if (!Directory.Exists(this._basePath))
        {
            Directory.CreateDirectory(this._basePath);
        }

        // The base constructor already called GetStoredIdentifiersImplementation before _basePath
        // was assigned, and the null check made it return an empty map. This second load reads the
        // real file, and Clear plus copy is used because _identifiers is readonly.
        var identifiersInStorage = GetStoredIdentifiersImplementation();
        _identifiers.Clear();
        foreach (var kvp in identifiersInStorage)
        {
            _identifiers[kvp.Key] = kvp.Value;
        }
    }

    private string IdentifiersFilePath => Path.Combine(_basePath, IDENTIFIERS_FILE_NAME);

    private string GetGrandTotalFilePath(string identifier)
    {
        // Escaping keeps identifiers valid as file names, e.g. 'ECR 1/A' becomes
        // 'ECR%201%2FA.json'. The check below ignores case, so 'Identifiers' is also renamed, to
        // '%Identifiers.json'.
        var safeIdentifier = Uri.EscapeDataString(identifier) + ".json";
        // A bare '%' followed by a non-hex letter is never produced by escaping, so this name is unique.
        if (string.Equals(safeIdentifier, IDENTIFIERS_FILE_NAME, StringComparison.OrdinalIgnoreCase))
        {
            safeIdentifier = "%" + safeIdentifier;
        }
        return Path.Combine(_basePath, safeIdentifier);
    }

    protected override Dictionary<string, IdentifierConfiguration> GetStoredIdentifiersImplementation()
    {
        // An empty map comes back while the path is not yet set or the file has never been
        // written, as in a fresh directory.
        if(string.IsNullOrEmpty(_basePath) || !File.Exists(IdentifiersFilePath))
        {
            return new Dictionary<string, IdentifierConfiguration>();
        }
        var json = File.ReadAllText(IdentifiersFilePath);
        return JsonConvert.DeserializeObject<Dictionary<string, IdentifierConfiguration>>(json);
    }

    
    // overwrite content of identifiers.json file
    protected override void StoreIdentifiersImplementation(Dictionary<string, IdentifierConfiguration> identifiers)
    {
        var json = JsonConvert.SerializeObject(identifiers, Formatting.Indented);
        File.WriteAllText(IdentifiersFilePath, json);
    }

    protected override decimal StoreGrandTotalImplementation(string identifier, GrandTotal grandTotal)
    {
        var json = JsonConvert.SerializeObject(grandTotal, Formatting.Indented);
        AtomicFile.WriteAllText(GetGrandTotalFilePath(identifier), json);
        return grandTotal.Amount;
    }

    protected override GrandTotal GetGrandTotalImplementation(string identifier)
    {
        var filePath = GetGrandTotalFilePath(identifier);
        // A missing file is reported as an unknown identifier with ArgumentException, as the
        // memory implementation does.
        if (!File.Exists(filePath))
            throw new ArgumentException($"Identifier '{identifier}' does not exist.", nameof(identifier));

        var json = File.ReadAllText(filePath);
        return JsonConvert.DeserializeObject<GrandTotal>(json);
    }
}
