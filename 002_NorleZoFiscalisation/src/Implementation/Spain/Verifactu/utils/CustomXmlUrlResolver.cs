using System;
using System.Xml;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu.utils
{
    public class CustomXmlUrlResolver : XmlUrlResolver
    {
        private readonly string _baseUrl;

        public CustomXmlUrlResolver(string initialUrl)
        {
            // If the initial URL is an XSD or XML file, extract the base directory URL
            if (initialUrl.EndsWith(".xsd", StringComparison.OrdinalIgnoreCase) ||
                initialUrl.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                // Keeps everything up to and including the last slash so relative includes resolve
                // against the schema's directory.
                int lastSlashIndex = initialUrl.LastIndexOf('/');
                if (lastSlashIndex != -1)
                {
                    _baseUrl = initialUrl.Substring(0, lastSlashIndex + 1); // Extract base directory
                }
                else
                {
                    throw new ArgumentException("Invalid URL format for XSD/XML file.", nameof(initialUrl));
                }
            }
            else
            {
                // A directory URL without a trailing slash loses its last segment when relative
                // URIs resolve against it.
                _baseUrl = initialUrl; // Directly use as a directory URL
            }
        }

        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            // Handle cases where the relative URI is already absolute
            if (Uri.TryCreate(relativeUri, UriKind.Absolute, out var absoluteUri))
            {
                return absoluteUri;
            }

            // Handle cases where the base URI is valid and absolute
            if (baseUri != null && baseUri.IsAbsoluteUri)
            {
                // A real absolute base from the reader wins over the configured base, so nested
                // imports follow their own parent document.
                return new Uri(baseUri, relativeUri);
            }

            // Default behavior: resolve relative to the custom base URL
            return new Uri(new Uri(_baseUrl), relativeUri);
        }
    }
}
