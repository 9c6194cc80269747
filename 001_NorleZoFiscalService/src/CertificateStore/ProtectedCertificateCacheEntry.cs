/*
 * Holds the searchable facts of one stored certificate: its subject split into attribute
 * name/value pairs, its validity window, thumbprint, serial number and the path of the file it
 * came from. FromCertificate copies these from an X509Certificate2. The matching methods let a
 * caller test a cached entry by subject attributes, serial number, thumbprint or validity without
 * opening the file at FilePath.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Signing;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.FiscalService.CertificateStore
{
    internal class ProtectedCertificateCacheEntry
    {
        private readonly Dictionary<string, string> _subjectAttributes;
        private readonly DateTime _notBefore;
        private readonly DateTime _notAfter;
        private readonly String _thumbprint;
        private readonly String _serialNumber;
        /// <summary>
        /// The only field exposed outside the class; everything else is reached through the
        /// matching methods below.
        /// </summary>
        internal readonly String FilePath;

        internal ProtectedCertificateCacheEntry(String subject, DateTime notBefore, DateTime notAfter, String thumbprint, String serialNumber, string filePath)
        {
            // An empty thumbprint or file path is rejected with ArgumentNullException, just like a
            // null one.
            if (String.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException(nameof(thumbprint));
            }
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            // "CN=A, O=B" becomes {CN: A, O: B}. Parts without exactly one '=' are dropped, and for a
            // repeated attribute name only the first value is kept.
            _subjectAttributes = subject.Split(',')
                .Select(attrStr => new { attrStr, parts = attrStr.Split("=") })
                .Where(a => a.parts.Length == 2)
                .Select(a => new { attrName = a.parts[0].Trim(), attrValue = a.attrStr.Split("=")[1].Trim() })
                .GroupBy(a => a.attrName)
                .ToDictionary((k) => k.Key, v => v.First().attrValue);

            // A subject with no parsable name=value part, such as an empty string, fails here
            // before any other field is set.
            if (_subjectAttributes.Count <= 0)
            {
                throw new ArgumentException("Invalid subject");
            }

            _notBefore = notBefore;
            _notAfter = notAfter;
            _thumbprint = thumbprint;
            _serialNumber = serialNumber;
            FilePath = filePath;
        }

        internal static ProtectedCertificateCacheEntry FromCertificate(X509Certificate2 cert, string certFilePath)
        {
            return new ProtectedCertificateCacheEntry(cert.Subject, cert.NotBefore, cert.NotAfter, cert.Thumbprint, cert.SerialNumber, certFilePath);
        }

        /// <summary>
        /// Names are matched case-sensitively as dictionary keys, values case-insensitively: for
        /// subject "CN=Shop", Contains("CN", "shop") is true but Contains("cn", "Shop") is false.
        /// </summary>
        internal bool Contains(string attributeName, string attributeValue)
        {
            return _subjectAttributes.ContainsKey(attributeName) && _subjectAttributes[attributeName].Equals(attributeValue, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether [contains] [the specified subject filter].
        /// </summary>
        /// <param name="subjectFilter">The subject filter.</param>
        /// <returns>
        ///   <c>true</c> if [contains] [the specified subject filter]; otherwise, <c>false</c>.
        /// </returns>
        internal bool ContainsAll(Dictionary<String, String> subjectFilter)
        {
            // Every filter pair must appear among the subject attributes, with name and value both
            // compared case-insensitively; an empty filter therefore returns true.
            foreach (KeyValuePair<String, String> item in subjectFilter)
            {
                bool hasItem = _subjectAttributes.Any(ca => ca.Key.Equals(item.Key, StringComparison.OrdinalIgnoreCase) && ca.Value.Equals(item.Value, StringComparison.OrdinalIgnoreCase));
                if (!hasItem)
                {
                    return false;
                }
            }

            return true;
        }

        internal bool SerialNumberEquals(String serialNumber)
        {
            // This is an ordinal, case-sensitive comparison, unlike the attribute matches.
            return _serialNumber.Equals(serialNumber);
        }

        internal bool ThumbprintEquals(String thumbprint)
        {
            return _thumbprint.Equals(thumbprint);
        }

        internal bool Contains(String attributeValue)
        {
            // This is a case-insensitive substring match over all attribute values: for subject
            // "CN=Main Shop, O=Acme", Contains("shop") is true.
            return _subjectAttributes.Values.Any(v=>v.Contains(attributeValue, StringComparison.OrdinalIgnoreCase));
        }

        internal bool IsValid()
        {
            // The window is half-open in local time, from notBefore inclusive to notAfter
            // exclusive. X509Certificate2 reports both dates in local time, so comparing them with
            // DateTime.Now lines up.
            return _notBefore <= DateTime.Now && _notAfter > DateTime.Now;
        }
    }
}
