/*
 * Keeps each client's certificates as JSON files under a base folder, one file per name. Each path
 * is the certificate name passed through IsNull with "Default", plus "_Certificate.rfcert". The
 * stream overload of StoreCertificate parses the PFX with its password, encrypts that password
 * with the helper TrustedFiscalModule gives for the client id, and writes a Certificate object as
 * JSON. Readers deserialize that file and decrypt the password with the same helper. File
 * existence is the only index, so CertificateExists and every read rely on _getCertificateFilename
 * giving the same path for the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security.Certificates;
using NorleZo.Common;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Provider;

namespace NorleZo.Fiscalisation.Signing;

public class CertificateFileSystemStore : ICertificateStore
{
    private readonly string _storagebasePath;
    /// <summary>
    /// Selects the per-client helper that encrypts and decrypts the stored PFX passwords.
    /// </summary>
    private readonly Guid _uniqueClientId;

    public CertificateFileSystemStore(string storagebasePath, Guid uniqueClientId)
    {
        if (string.IsNullOrEmpty(storagebasePath))
            throw new ArgumentNullException(nameof(storagebasePath));

        if (uniqueClientId == Guid.Empty)
            throw new ArgumentNullException(nameof(uniqueClientId));

        // The folder is created up front, with no error if it already exists, so later writes do
        // not fail on a missing directory.
        Directory.CreateDirectory(storagebasePath);
        _storagebasePath = storagebasePath;
        _uniqueClientId = uniqueClientId;
    }

    public X509Certificate2 GetCertificate(string certificateName = null)
    {
        if (!CertificateExists(certificateName))
            throw new KeyNotFoundException("Certificate with name '" + certificateName.IsNull("Default") + "' not found.");

        var certificate = _getCertificate(certificateName);
        if (certificate == null)
            throw new CertificateException("Cannot read certificate from disk.");

        return certificate.GetCertificate2(TrustedFiscalModule.GetExternalCertificateKeySecHelper(_uniqueClientId));
    }

    public X509SignatureInterface GetSignatureInterface(string certificateName = null, string certificateAlias = null)
    {
        // Unlike GetCertificate there is no existence check first, so a missing file surfaces as
        // the FileNotFoundException from File.ReadAllText rather than KeyNotFoundException.
        var certificate = _getCertificate(certificateName);
        if (certificate == null)
            throw new CertificateException("Cannot read certificate from disk.");

        using var ms = certificate.CertificatePfx.GetMemoryStreamFromBase64();
        return new X509SignatureInterface(ms, certificateAlias ?? string.Empty,
            PasswordEncryption.DecryptPasswordString(certificate.PrivateKeySecretEncrypted,
                TrustedFiscalModule.GetExternalCertificateKeySecHelper(_uniqueClientId)));
    }

    public void StoreCertificate(Certificate certificate, string certificateName = null)
    {
        // Writes the given Certificate as JSON with no existence or overwrite check.
        FileOperation.WriteAllTextWithoutBuffering(_getCertificateFilename(certificateName), JsonConvert.SerializeObject(certificate));
    }

    public void StoreCertificate(Stream pfxStream, string pfxPassword, bool overwrite = false, string certificateName = null)
    {
        if (pfxStream == null)
            throw new ArgumentNullException(nameof(pfxStream));

        if (string.IsNullOrEmpty(pfxPassword))
            throw new ArgumentNullException(nameof(pfxPassword));

        var certfilename = _getCertificateFilename(certificateName);
        // Throws only when the file exists and overwrite is false; with overwrite true the same
        // path is written again.
        if (CertificateExists(certificateName) && !overwrite)
            throw new FileAlreadyExistsException(certfilename);

        var cert = new Certificate();

        using (var ms = new MemoryStream())
        {
            pfxStream.CopyTo(ms);
            ms.Seek(0, SeekOrigin.Begin);

            // Constructing the store parses the PFX with the password, so a bad file or a wrong
            // password throws before any file is written.
            var pfxStore = new Pkcs12Store(ms, pfxPassword.ToCharArray());

            cert.PrivateKeySecretEncrypted = PasswordEncryption.EncryptString(pfxPassword, TrustedFiscalModule.GetExternalCertificateKeySecHelper(_uniqueClientId));
            // Only the bytes up to the PFX length are encoded, not the spare buffer capacity.
            cert.CertificatePfx = Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        FileOperation.WriteAllTextWithoutBuffering(certfilename, JsonConvert.SerializeObject(cert));
    }

    public bool CertificateExists(string certificateName = null)
    {
        return File.Exists(_getCertificateFilename(certificateName));
    }

    private string _getCertificateFilename(string certificateName = null)
    {
        return Path.Combine(_storagebasePath, certificateName.IsNull("Default") + "_Certificate.rfcert");
    }

    private Certificate _getCertificate(string certificateName = null)
    {
        // A file holding the JSON text null deserializes to null, which callers report as
        // CertificateException.
        return JsonConvert.DeserializeObject<Certificate>(File.ReadAllText(_getCertificateFilename(certificateName)));
    }
}
