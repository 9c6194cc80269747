/*
 * Downloads an XSD from a URL, parses it and keeps it in a shared dictionary keyed by the exact
 * URL string. Later calls with the same string get the cached schema back with no network request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu.utils
{
    public static class XmlSchemaHelper
    {
        /// <summary>
        /// Public and created lazily on first use; entries are added only after a successful parse
        /// and are never removed.
        /// </summary>
        public static Dictionary<string, XmlSchema> SchemaCache;

        public static async Task<XmlSchema> LoadXmlSchemaFromUrlAsync(string url, Action<ValidationEventArgs> onValidationError = null)
        {
            if (SchemaCache == null)
            {
                SchemaCache = new Dictionary<string, XmlSchema>();
            }

            try
            {
                if (SchemaCache.ContainsKey(url))
                {
                    return (SchemaCache[url]);
                }

                using (HttpClient httpClient = new HttpClient())
                using (Stream xsdStream = await httpClient.GetStreamAsync(url))
                {
                    // DTDs are parsed, but with no resolver nothing external is fetched, so only
                    // this one downloaded document is read.
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Parse,
                        XmlResolver = null // Do not resolve external entities or DTDs
                    };

                    using (XmlReader reader = XmlReader.Create(xsdStream, settings))
                    {
                        // Parse problems go to the optional callback and are dropped when none is
                        // given. A null schema is returned without being cached.
                        XmlSchema xsd = XmlSchema.Read(reader, (sender, args) => onValidationError?.Invoke(args));
                        if (xsd != null)
                        {
                            SchemaCache[url] = xsd;
                        }
                        return (xsd);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including network and parse errors, is rethrown wrapped with the
                // original as its inner exception.
                throw new Exception("Error while loading Xml schema", ex);
            }
        }
    }
}
