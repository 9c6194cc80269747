/*
 * Persists groups of related objects as numbered JSON files in one directory, and keeps a text
 * index that maps each group's number to attribute values read from those objects. AddObjects
 * gives every object in a group the same number, writes each one as "<number>.<type>.json" and
 * then appends one index line. GetObject and ObjectExists search the in-memory copy of the index
 * for "/name:value/" and turn the matching number back into a file path. The index is loaded in
 * the constructor and kept in step by AddObjects, EraseObjects and RebuildIndex, so index lookups
 * do not see files added outside this class until RebuildIndex runs. Type names come from
 * StorageNameAttribute when present, otherwise from the CLR type name.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Fiscalisation.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NorleZo.Fiscalisation.Storage
{
    public class JsonFileStorage
    {
        /// <summary>
        /// Attribute specs evaluated for every stored group to build its index line. A plain name
        /// reads a property of the primary object, "Type.Property" reads a property of the first
        /// object with that CLR type name, and a ":format" suffix formats the value.
        /// </summary>
        private List<string> _attributes;
        /// <summary>
        /// In-memory copy of the index lines, each shaped as
        /// "&lt;number&gt;!/key:value/key:value/". _ReadIndexFile replaces the whole list.
        /// </summary>
        private List<string> _index = new List<string>();
        /// <summary>
        /// Deduplicated copy of the caller's list. Every read and write method checks its type
        /// against this list.
        /// </summary>
        private List<Type> _allowedTypes;

        private string _storageBasePath;
        private ILogger _logger;

        /// <summary>
        /// This name does not end in ".json", so the "*.json" directory scans never pick up the
        /// index file.
        /// </summary>
        private const string INDEXFILENAME = "index.file";

        /// <summary>
        /// Validates the arguments, creates the directory if needed and loads any existing index,
        /// so lookups also work on data written in earlier runs. An empty allowedTypes list throws
        /// ArgumentException.
        /// </summary>
        public JsonFileStorage(string storageBasePath, List<Type> allowedTypes, ILogger logger
            , List<string> attributes = null)
        {
            if (string.IsNullOrEmpty(storageBasePath))
            {
                throw new ArgumentNullException(nameof(storageBasePath));
            }

            if (allowedTypes == null)
            {
                throw new ArgumentNullException(nameof(allowedTypes));
            }

            if (allowedTypes.Count < 1)
            {
                throw new ArgumentException();
            }

            _attributes = attributes ?? new List<string>();
            _storageBasePath = storageBasePath;
            _allowedTypes = allowedTypes.Distinct().ToList();
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            Directory.CreateDirectory(storageBasePath);

            // If there is no index file yet, _index stays as the empty list it was initialised
            // with.
            _ReadIndexFile();
        }

        /// <summary>
        /// Forwards a null params array as a null list, which the main constructor turns into an
        /// empty attribute list.
        /// </summary>
        public JsonFileStorage(string storageBasePath, List<Type> allowedTypes, ILogger logger,
            params string[] attributes) : this(storageBasePath, allowedTypes, logger,
            attributes?.ToList())
        {
        }

        public IReadOnlyCollection<Type> AllowedTypes => _allowedTypes.AsReadOnly();

        /// <summary>
        /// Convenience overloads that forward to the four-argument AddObjects with the unused
        /// options set to null.
        /// </summary>
        public void AddObjects(object primaryObject, params object[] objects)
        {
            AddObjects(primaryObject, additionalStorageAction: null, additionalAttributes: null, objects);
        }

        public void AddObjects(object primaryObject, Action<string, int, object> additionalStorageAction, params object[] objects)
        {
            AddObjects(primaryObject, additionalStorageAction, additionalAttributes: null, objects);
        }

        public void AddObjects(object primaryObject, Dictionary<string, string> additionalAttributes, params object[] objects)
        {
            AddObjects(primaryObject, additionalStorageAction: null, additionalAttributes, objects);
        }

        /// <summary>
        /// Steps in order: collect the non-null objects with the primary object first, build the
        /// attributes, check the types, take the next file number, write each file, call the
        /// optional callback for each file, then record the index line. For example, if the highest
        /// numbered file is 4.receipt.json, every object in this group is written under number 5.
        /// </summary>
        public void AddObjects(object primaryObject, Action<string, int, object> additionalStorageAction,
            Dictionary<string, string> additionalAttributes, params object[] objects)
        {
            if (primaryObject == null)
            {
                throw new ArgumentNullException(nameof(primaryObject));
            }

            List<object> objectsToAdd = new List<object>();
            objectsToAdd.Add(primaryObject);

            if (objects != null && objects.Length > 0)
            {
                // Ignore null objects
                objectsToAdd.AddRange(objects.Where(w => w != null));
            }

            // Attributes are built from every object in the group, but a spec whose property is
            // not found simply leaves that key out.
            Dictionary<string, string> attributeDictionary = _GetAttributes(primaryObject, objectsToAdd);

            if (additionalAttributes != null)
            {
                foreach (var additionalAttribute in additionalAttributes)
                {
                    // Dictionary.Add throws ArgumentException when an extra key repeats a key from
                    // _attributes. Nothing has been written to disk at this point.
                    attributeDictionary.Add(additionalAttribute.Key, additionalAttribute.Value);
                }
            }

            // Check if any object is not supported
            if (objectsToAdd.Select(_GetObjectType).Except(_allowedTypes.Select(_GetTypeString)).Any())
            {
                // Types are compared by their storage-name strings, so any type whose storage name
                // equals that of an allowed type passes this check.
                throw new ArgumentOutOfRangeException("Type not supported!");
            }

            // Get file number
            int fileNumber = _GetNextFileNumber();

            // Save
            foreach (var storageObject in objectsToAdd)
            {
                // The storage name is lower-cased for the file name: group 5 with storage name
                // "Receipt" becomes "5.receipt.json".
                string type = _GetObjectType(storageObject);
                FileOperation.WriteAllTextWithoutBuffering(Path.Combine(_storageBasePath, $"{fileNumber}.{type.ToLower()}.json")
                    , JsonConvert.SerializeObject(storageObject));

                if (additionalStorageAction != null)
                {
                    // The callback receives the storage name without lower-casing, the group
                    // number and the object, and runs after that object's file has been written.
                    additionalStorageAction(type, fileNumber, storageObject);
                }
            }

            // Example: group 5 with ReceiptID=ABBR1 and Total=10 gives
            // "5!/ReceiptID:ABBR1/Total:10/". The trailing slash lets a lookup for "/key:value/"
            // avoid matching a longer value that begins with the same text.
            string index = $"{fileNumber}!/{string.Join("/", attributeDictionary.Select(s => s.Key + ":" + s.Value))}/";
            _index.Add(index);
            // The index line is written only after all the object files, so an exception while
            // writing objects leaves those files without an index entry until RebuildIndex is run.
            File.AppendAllLines(Path.Combine(_storageBasePath, INDEXFILENAME), new[] { index });
        }

        /// <summary>
        /// Clears the in-memory index, deletes the index file and every top-level "*.json" file.
        /// Other files, such as "index.backup", are left in place.
        /// </summary>
        public void EraseObjects()
        {
            _index.Clear();

            File.Delete(Path.Combine(_storageBasePath, INDEXFILENAME));

            var directoryInfo = new DirectoryInfo(_storageBasePath);
            foreach (var file in directoryInfo.GetFiles().Where(w => w.Name.EndsWith(".json")))
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Opens the archive if it exists, otherwise creates it. It then adds only those JSON files
        /// whose number has an index line, in ascending number order, and adds any caller-supplied
        /// jsonEntries after them.
        /// </summary>
        public void CreateZip(string zipFilename, Dictionary<string, string> jsonEntries = null
            , Func<Dictionary<string, string>, string, string> filenameCreation = null)
        {
            ZipFileExtended zipFile;
            if (File.Exists(zipFilename))
            {
                zipFile = ZipFileExtended.Open(zipFilename, _logger);
            }
            else
            {
                zipFile = ZipFileExtended.Create(zipFilename, _logger, true);
            }

            Dictionary<string, string> jsonFileNames = new Dictionary<string, string>();

            DirectoryInfo info = new DirectoryInfo(_storageBasePath);

            Dictionary<int, string> indexDictionary = new Dictionary<int, string>();
            // Index lines with no "!/" or a non-numeric prefix are skipped. Two lines with the
            // same number make Dictionary.Add throw.
            foreach (var indexEntry in _index)
            {
                // Create dictionary of root indices
                int separatorIndex = indexEntry.IndexOf("!/", StringComparison.InvariantCulture);
                if (separatorIndex >= 0 && int.TryParse(indexEntry.Substring(0, separatorIndex), out int number))
                {
                    indexDictionary.Add(number, indexEntry);
                }
            }


            // Ignore client config when copying to ZIP.
            var filteredFileInfos = info.GetFiles("*.json");
            // Files whose name contains "fiscalclient" are left out, and the rest are sorted by
            // their leading number so entries go in group by group.
            var orderedFileInfos = filteredFileInfos.Where(w => !System.IO.Path.GetFileNameWithoutExtension(w.Name).Contains("fiscalclient"))
                .OrderBy(o => Convert.ToInt32(o.Name.LeftUntil(".")));
            foreach (var file in orderedFileInfos)
            {
                int fileNumber = _GetFileNumber(file.Name);

                if (indexDictionary.ContainsKey(fileNumber))
                {
                    string indexBase = indexDictionary[fileNumber];
                    string[] splitFilename = file.Name.Split(new[] { '.' });
                    // The second-to-last dot segment is the type part: "5.receipt.json" gives
                    // "receipt".
                    string filenameWithoutFilenumberAndExtension = splitFilename[splitFilename.Length - 2];
                    // Keeps the attribute text after "!/", for example
                    // "ReceiptID:ABBR1/Total:10/", which is split into key and value pairs for the
                    // name callback.
                    string object_Index = indexBase.Substring(indexBase.IndexOf("!/", StringComparison.InvariantCulture) + 2);

                    Dictionary<string, string> attributes = object_Index.GetDictionary('/', ':');

                    string fileName;
                    if (filenameCreation != null)
                    {
                        // The callback gets the group's attributes and the lower-case type name
                        // and returns the entry name. Without a callback, the file name on disk is
                        // used.
                        fileName = filenameCreation(attributes, filenameWithoutFilenumberAndExtension);
                    }
                    else
                    {
                        fileName = file.Name;
                    }

                    // If the callback returns the same name for two files, Dictionary.Add throws.
                    jsonFileNames.Add(fileName, File.ReadAllText(file.FullName));
                }
            }

            if (jsonFileNames.Count > 0)
            {
                zipFile.AddJsonEntries(jsonFileNames);
            }

            if (jsonEntries != null && jsonEntries.Count > 0)
            {
                zipFile.AddJsonEntries(jsonEntries);
            }

        }

        /// <summary>
        /// Uses the first index line that contains "/attribute:value/", then reads that group's
        /// file for TType. It throws KeyNotFoundException if no line matches or if that group has
        /// no file of this type.
        /// </summary>
        public TType GetObject<TType>(string attribute, string attributeValue)
        {
            if (string.IsNullOrEmpty(attribute))
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            if (!_allowedTypes.Contains(typeof(TType)))
            {
                throw new ArgumentOutOfRangeException("Type not supported!");
            }

            string file = _GetFilename<TType>(attribute, attributeValue);
            if (!File.Exists(file))
            {
                throw new KeyNotFoundException("Type for this attribute not found.");
            }

            return JsonConvert.DeserializeObject<TType>(File.ReadAllText(file));
        }

        /// <summary>
        /// Scans the directory instead of the index. The result is lazy, so each file is read and
        /// deserialized only as the caller enumerates it. Returns null if the directory is missing.
        /// </summary>
        public IEnumerable<TType> GetObjects<TType>()
        {
            if (!_allowedTypes.Contains(typeof(TType)))
            {
                throw new ArgumentOutOfRangeException("Type not supported!");
            }

            if (!Directory.Exists(_storageBasePath))
            {
                return null;
            }

            var info = new DirectoryInfo(_storageBasePath);
            return info.EnumerateFiles("*." + _GetTypeString(typeof(TType)).ToLower() + ".json")
                .Select(s => JsonConvert.DeserializeObject<TType>(File.ReadAllText(s.FullName)));
        }

        /// <summary>
        /// Returns the last stored object without opening the single objects.
        /// Base for this is the file number.
        /// </summary>
        /// <typeparam name="TType">Type of stored object.</typeparam>
        /// <returns>The last stored object of type TType.</returns>
        public TType GetLastObject<TType>()
        {
            if (!_allowedTypes.Contains(typeof(TType)))
            {
                throw new ArgumentOutOfRangeException("Type not supported!");
            }

            // The highest number is found from the file names alone and only that one file is
            // read. For example, with 3.receipt.json and 12.receipt.json, the numeric comparison
            // picks 12.
            var info = new DirectoryInfo(_storageBasePath);
            string type = _GetTypeString(typeof(TType)).ToLower();

            var files = info.EnumerateFiles("*." + type + ".json");
            if (!files.Any())
            {
                return default;
            }

            // Convert.ToInt32 throws FormatException if a matching file name does not start with a
            // number.
            int maxFilenameSequence = files.Max(f =>
                Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf(".", StringComparison.InvariantCulture))));

            return JsonConvert.DeserializeObject<TType>(File.ReadAllText(Path.Combine(_storageBasePath,
                $"{maxFilenameSequence}.{type}.json")));
        }

        /// <summary>
        /// Same index lookup as _GetFilename, but returns false instead of throwing. Only the first
        /// matching line is checked. A null attributeValue becomes empty text, so it matches
        /// "/attribute:/".
        /// </summary>
        public bool ObjectExists<TType>(string attribute, string attributeValue)
        {
            if (string.IsNullOrEmpty(attribute))
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            if (!this._allowedTypes.Contains(typeof(TType)))
            {
                throw new ArgumentException($"Type '{typeof(TType)}' is not supported.");
            }

            var type = this._GetTypeString(typeof(TType));

            // Get file from index
            string fileBase = _index.FirstOrDefault(f => f.Contains($"/{attribute}:{attributeValue}/"));
            if (string.IsNullOrEmpty(fileBase))
            {
                return false;
            }

            int fileNumber = Convert.ToInt32(fileBase.Substring(0, fileBase.IndexOf("!", StringComparison.InvariantCulture)));
            return File.Exists(Path.Combine(_storageBasePath, $"{fileNumber}.{type.ToLower()}.json"));
        }

        /// <summary>
        /// Ignores the index. It deserializes every file of TType and returns the first object
        /// whose property, matched by name without regard to case, has a ToString() equal to
        /// attributeValue. If the property does not exist on TType, it reads every file and returns
        /// false.
        /// </summary>
        internal bool _TryFindAndReadObjectWithValue<TType>(string attribute, string attributeValue
            , out TType objectToSearchFor)
        {
            if (string.IsNullOrEmpty(attribute))
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            if (string.IsNullOrEmpty(attributeValue))
            {
                throw new ArgumentNullException(nameof(attributeValue));
            }

            if (!this._allowedTypes.Contains(typeof(TType)))
            {
                throw new ArgumentException($"Type '{typeof(TType)}' is not supported.");
            }

            // Gather all files of primary object type
            string type = this._GetTypeString(typeof(TType));
            var files = Directory.EnumerateFiles(_storageBasePath, "*." + type.ToLower() + ".json");
            foreach (var file in files)
            {
                // Try to find attribute
                var storageObject = JsonConvert.DeserializeObject<TType>(File.ReadAllText(file));
                PropertyInfo propertyInfo = typeof(TType).GetProperty(attribute, BindingFlags.IgnoreCase
                                                                           | BindingFlags.Instance | BindingFlags.Public);

                if (propertyInfo != null)
                {

                    object value = propertyInfo.GetValue(storageObject);
                    if (value != null && value.ToString() == attributeValue)
                    {
                        objectToSearchFor = storageObject;
                        return true;
                    }
                }
            }

            objectToSearchFor = default;
            return false;
        }

        /// <summary>
        /// Moves the current index to a backup, walks the primary-type files in number order, loads
        /// each group through getObject and writes a fresh index line for it, then reloads _index.
        /// On any exception it deletes the partial index and restores the backup.
        /// </summary>
        public void RebuildIndex(Type primaryObjectType, Func<string, Type, object> getObject
            , Func<string, Dictionary<string, string>> additionalAttributes = null)
        {
            if (primaryObjectType == null)
            {
                throw new ArgumentNullException(nameof(primaryObjectType));
            }

            if (getObject == null)
            {
                throw new ArgumentNullException(nameof(getObject));
            }

            _logger?.LogInformation($"Rebuilding index file");
            if (File.Exists(Path.Combine(_storageBasePath, INDEXFILENAME)))
            {
                // GetFileNameWithoutExtension("index.file") gives "index", so the backup file is
                // named "index.backup".
                _logger?.LogWarning($"Index file exists, secured at '{Path.GetFileNameWithoutExtension(INDEXFILENAME) + ".backup"}'.");
                File.Move(Path.Combine(_storageBasePath, INDEXFILENAME),
                    Path.Combine(_storageBasePath, Path.GetFileNameWithoutExtension(INDEXFILENAME) + ".backup"));
            }

            try
            {
                var info = new DirectoryInfo(_storageBasePath);

                string primaryObjectTypeString = _GetTypeString(primaryObjectType).ToLower();

                foreach (var file in info
                    .EnumerateFiles("*.json")
                    .Where(w => w.Name.Contains("." + primaryObjectTypeString + "."))
                    .OrderBy(o => _GetFileNumber(o.Name)))
                {
                    // Load objects
                    List<object> objects = new List<object>();
                    object primaryObjectOut = getObject(file.FullName, primaryObjectType);
                    objects.Add(primaryObjectOut);

                    // Load other objects which are not filterable
                    foreach (var type in AllowedTypes.Where(w => w != primaryObjectType))
                    {
                        // Finds a sibling file in the same group by swapping the type segment, for
                        // example "7.receipt.json" to "7.signature.json". Types with no such file
                        // in that group are skipped.
                        string filenameOtherType = file.FullName.Replace("." + primaryObjectTypeString + ".",
                            "." + _GetTypeString(type).ToLower() + ".");
                        if (!File.Exists(filenameOtherType))
                        {
                            continue;
                        }

                        objects.Add(getObject(filenameOtherType, type));
                    }

                    // Gather Attributes from Objects
                    var attributeDictionary = _GetAttributes(primaryObjectOut, objects);

                    // Allow to add more attributes
                    if (additionalAttributes != null)
                    {
                        // Extra keys that repeat an existing key make Add throw, which sends
                        // control to the restore path in the catch block.
                        foreach (var additionalAttribute in additionalAttributes(file.FullName))
                        {
                            attributeDictionary.Add(additionalAttribute.Key, additionalAttribute.Value);
                        }
                    }

                    // Build index base
                    int fileNumber = _GetFileNumber(file.Name);
                    string index = $"{fileNumber}!/{string.Join("/", attributeDictionary.Select(s => s.Key + ":" + s.Value))}/";
                    File.AppendAllLines(Path.Combine(_storageBasePath, INDEXFILENAME), new[] { index });
                }

                // _index is refreshed only here, so after a failure the in-memory index keeps its
                // lines from before the rebuild.
                _ReadIndexFile();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error rebuilding index file.");
                File.Delete(Path.Combine(_storageBasePath, INDEXFILENAME));

                if (File.Exists(Path.Combine(_storageBasePath, Path.GetFileNameWithoutExtension(INDEXFILENAME) + ".backup")))
                {
                    File.Move(Path.Combine(_storageBasePath, Path.GetFileNameWithoutExtension(INDEXFILENAME) + ".backup")
                        , Path.Combine(_storageBasePath, INDEXFILENAME));
                }
            }
        }

        /// <summary>
        /// Splits a spec into a property name and an optional format at the first colon. A colon at
        /// position 0 counts as no format. The key is the name as written in the spec, not the
        /// property's own casing. A property that is not found adds nothing. Example:
        /// "Date:yyyyMMdd" stores key "Date" with string.Format("{0:yyyyMMdd}", value).
        /// </summary>
        internal static void AddAttributeToDictionary(Dictionary<string, string> dictionary, object storageObject, string attribute)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            if (storageObject == null)
            {
                throw new ArgumentNullException(nameof(storageObject));
            }

            if (string.IsNullOrEmpty(attribute))
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            // Check if format of attribute is correct.
            string attributeMainName;
            string attributeFormat = string.Empty;
            if (attribute.IndexOf(":", StringComparison.InvariantCulture) <= 0)
            {
                attributeMainName = attribute;
            }
            else
            {
                attributeMainName = attribute.Substring(0, attribute.IndexOf(":", StringComparison.InvariantCulture));
                attributeFormat = attribute.Substring(attribute.IndexOf(":", StringComparison.InvariantCulture) + 1);
            }

            var propertyInfo = storageObject.GetType().GetProperty(attributeMainName, BindingFlags.IgnoreCase
                                                                                   | BindingFlags.Instance | BindingFlags.Public);
            if (propertyInfo != null)
            {
                if (string.IsNullOrEmpty(attributeFormat))
                {
                    // A null property value is stored as null, which appears as "Date:" in the
                    // index line.
                    dictionary.Add(attributeMainName, propertyInfo.GetValue(storageObject)?.ToString());
                }
                else
                {
                    dictionary.Add(attributeMainName,
                        string.Format($"{{0:{attributeFormat}}}", propertyInfo.GetValue(storageObject)));
                }
            }
        }

        // 0!/ReceiptID:ABBR05608/
        // 1!/ReceiptID:ABBR05608/
        private void _ReadIndexFile()
        {
            // A missing index file leaves the current list unchanged rather than clearing it.
            if (!File.Exists(Path.Combine(_storageBasePath, INDEXFILENAME)))
            {
                return;
            }

            _index = File.ReadAllLines(Path.Combine(_storageBasePath, INDEXFILENAME)).ToList();
        }

        private string _GetFilename<TType>(string attribute, string attributeValue)
        {
            if (!this._allowedTypes.Contains(typeof(TType)))
            {
                throw new ArgumentException($"Type '{typeof(TType)}' is not supported.");
            }

            var type = this._GetTypeString(typeof(TType));
            string fileBase = _index.FirstOrDefault(f => f.Contains($"/{attribute}:{attributeValue}/"));
            if (string.IsNullOrEmpty(fileBase))
            {
                throw new KeyNotFoundException("File with attribute '" + attribute + "' not found.");
            }

            // The group number is the text before the first "!", as in "5!/..." giving 5.
            int fileNumber = Convert.ToInt32(fileBase.Substring(0, fileBase.IndexOf("!")));
            return Path.Combine(_storageBasePath, $"{fileNumber}.{type.ToLower()}.json");
        }

        private string _GetObjectType(object value)
        {
            return _GetTypeString(value.GetType());
        }

        /// <summary>
        /// Gives the name used in file names and type checks: the StorageNameAttribute's Name if
        /// the type has one, otherwise the CLR type name.
        /// </summary>
        private string _GetTypeString(Type type)
        {
            var typeNameOverride = type.GetCustomAttribute<StorageNameAttribute>();
            if (typeNameOverride != null)
            {
                return typeNameOverride.Name;
            }

            return type.Name ?? "";
        }

        /// <summary>
        /// In a "Type.Property" spec, the type part is compared with the CLR type Name, not the
        /// storage name. Empty specs are skipped, and a spec whose first dot is at position 0 is
        /// treated as a plain property name.
        /// </summary>
        private Dictionary<string, string> _GetAttributes(object storageObject, List<object> objectList)
        {
            // Get Attributes
            Dictionary<string, string> attributeDictionary = new Dictionary<string, string>();
            foreach (var attribute in _attributes)
            {
                if (string.IsNullOrEmpty(attribute))
                {
                    continue;
                }

                if (attribute.IndexOf(".", StringComparison.InvariantCulture) > 0)
                {
                    string typeName = attribute.Substring(0, attribute.IndexOf(".", StringComparison.InvariantCulture));
                    string originalPropertyName =
                        attribute.Substring(attribute.IndexOf(".", StringComparison.InvariantCulture) + 1);
                    var storageObjectAttribute = objectList.FirstOrDefault(f => f.GetType().Name == typeName);

                    if (storageObjectAttribute != null && !string.IsNullOrEmpty(originalPropertyName))
                    {
                        AddAttributeToDictionary(attributeDictionary, storageObjectAttribute, originalPropertyName);
                    }
                }
                else
                {
                    AddAttributeToDictionary(attributeDictionary, storageObject, attribute);
                }
            }

            return attributeDictionary;
        }

        /// <summary>
        /// Only file names with exactly two dots, such as "5.receipt.json", are counted. An empty
        /// directory gives 0 + 1 = 1, and a missing directory gives 0.
        /// </summary>
        private int _GetNextFileNumber()
        {
            var storageDirectory = _storageBasePath;
            if (!Directory.Exists(storageDirectory))
            {
                return 0;
            }

            var files = Directory.GetFiles(storageDirectory, "*.json", SearchOption.TopDirectoryOnly).ToList();

            // Filter Files with dot inside (ignore index file (end with .file))
            return files.Select(fullFileName => new { fullFileName, fileName = Path.GetFileName(fullFileName) })
                .Where(a => a.fileName.Count(n => n == '.') == 2)
                .Select(a => new { a, number = _GetFileNumber(a.fileName) })
                .Select(a => a.number)
                .DefaultIfEmpty(0)
                .Max() + 1;
        }

        /// <summary>
        /// Returns 0 for a null or empty name, a name with no dot, or a prefix that does not parse
        /// as an int.
        /// </summary>
        private int _GetFileNumber(string fileName)
        {
            int fileNumber = 0;
            if (string.IsNullOrEmpty(fileName) || !fileName.Contains("."))
            {
                return fileNumber;
            }

            Int32.TryParse(fileName.Substring(0, fileName.IndexOf('.')), out fileNumber);

            return fileNumber;
        }
    }
}
