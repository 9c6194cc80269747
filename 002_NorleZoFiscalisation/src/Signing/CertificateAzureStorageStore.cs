/*
 * Keeps each client's PFX certificates as rows in the SQL table DocumentStore.ClientCertificates,
 * keyed by the client id and a certificate name, with a blank name meaning "Default". Storing
 * copies the PFX stream and opens it with the given password. It then encrypts that password with
 * the helper TrustedFiscalModule returns for the client, and inserts or updates the row depending
 * on whether one already exists. Reading first checks that the row exists, then loads it and turns
 * it into either a signer or an X509Certificate2, using the same client helper to undo the
 * encryption. Every call opens its own connection, so nothing is held between calls.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Dapper;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security.Certificates;
using NorleZo.Common;
using NorleZo.Common.Security;

namespace NorleZo.Fiscalisation.Signing;

public class CertificateAzureStorageStore : ICertificateStore
{
    /// <summary>
    /// Substituted whenever a caller passes a null, empty or whitespace certificate name; each
    /// entry point applies the same rule, so "Default" and a blank name address the same row.
    /// </summary>
    private const string DEFAULT_CERTICIATE_NAME = "Default";

    /// <summary>
    /// Written to and matched against the TerminalId column, so every row this instance reads or
    /// writes belongs to this one id; it also selects the helper used for password encryption.
    /// </summary>
    private readonly Guid _clientId;
    private readonly string _connectionString;

    public CertificateAzureStorageStore(string connectionString, Guid clientid)
    {
        // Both arguments are checked before any field is set, so a constructed instance always has
        // a non-empty id and a non-blank connection string.
        if (clientid == Guid.Empty)
            throw new ArgumentNullException(nameof(clientid));

        if (string.IsNullOrWhiteSpace(connectionString))
            throw new ArgumentNullException(nameof(connectionString));

        _clientId = clientid;
        _connectionString = connectionString;
    }

    public bool CertificateExists(string certificateName = null)
    {
        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;

        using var conn = new SqlConnection(_connectionString);
        // COUNT(1) is read back as bool: a count of 0 gives false and any positive count gives
        // true, so two rows under one name still read as existing.
        return conn.ExecuteScalar<bool>(
            "SELECT COUNT(1) FROM DocumentStore.ClientCertificates WHERE TerminalId = @TerminalId AND CertificateName = @CertificateName",
            new { TerminalId = _clientId, CertificateName = name });
    }

    public X509SignatureInterface GetSignatureInterface(string certificateName = null, string certificateAlias = null)
    {
        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;

        // Existence and the read run on separate connections; if the row vanishes in between,
        // GetCertificateInternal returns null and the CertificateException below is raised instead
        // of KeyNotFoundException.
        if (!CertificateExists(name))
            throw new KeyNotFoundException("Certificate with name '" + name + "' not found.");

        var certificate = GetCertificateInternal(name);
        if (certificate == null)
            throw new CertificateException("Cannot read certificate " + name + ".");

        // The stored PFX is Base64 text decoded into a stream, and the stored password is
        // decrypted with the client's helper so the signer can open the PFX; a null alias becomes
        // empty, which makes the signer pick the first key entry.
        using var ms = certificate.CertificatePfx.GetMemoryStreamFromBase64();
        return new X509SignatureInterface(ms, certificateAlias ?? string.Empty,
            PasswordEncryption.DecryptPasswordString(certificate.PrivateKeySecretEncrypted,
                TrustedFiscalModule.GetExternalCertificateKeySecHelper(_clientId)));
    }

    public X509Certificate2 GetCertificate(string certificateName = null)
    {
        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;

        if (!CertificateExists(name))
            throw new KeyNotFoundException("Certificate with name '" + name + "' not found.");

        var certificate = GetCertificateInternal(name);
        if (certificate == null)
            throw new CertificateException("Cannot read certificate " + name + ".");

        // The Certificate type does the conversion, given the same client helper that encrypted
        // the password.
        return certificate.GetCertificate2(TrustedFiscalModule.GetExternalCertificateKeySecHelper(_clientId));
    }

    public void StoreCertificate(Stream pfxStream, string pfxPassword, bool overwrite = false, string certificateName = null)
    {
        if (pfxStream == null)
            throw new ArgumentNullException(nameof(pfxStream));

        if (string.IsNullOrWhiteSpace(pfxPassword))
            throw new ArgumentNullException(nameof(pfxPassword));

        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;
        // Existence is checked once, before parsing; the result both guards against overwriting
        // and later chooses between UPDATE and INSERT.
        bool exists = CertificateExists(name);

        if (!overwrite && exists)
            throw new Exception("Certificate " + name + " already exists.");

        var cert = new Certificate();

        using (var ms = new MemoryStream())
        {
            pfxStream.CopyTo(ms);
            ms.Seek(0, SeekOrigin.Begin);

            // Building the store parses the PFX with the given password, so a corrupt PFX or a
            // wrong password throws here and nothing is written.
            var pfxStore = new Pkcs12Store(ms, pfxPassword.ToCharArray());

            // Only the encrypted password is kept next to the raw PFX bytes; reads decrypt it with
            // the same client helper.
            cert.PrivateKeySecretEncrypted =
                PasswordEncryption.EncryptString(pfxPassword, TrustedFiscalModule.GetExternalCertificateKeySecHelper(_clientId));
            // ToArray returns only the bytes written, so no spare buffer capacity is encoded.
            cert.CertificatePfx = Convert.ToBase64String(ms.ToArray());
        }

        if (exists)
        {
            UpdateCertificate(cert, name);
        }
        else
        {
            _InsertCertificate(cert, name);
        }
    }

    /// <summary>
    /// Unlike the stream overload, this takes an already prepared Certificate and upserts it with
    /// no overwrite guard.
    /// </summary>
    public void StoreCertificate(Certificate certificate, string certificateName)
    {
        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;

        if (CertificateExists(name))
            UpdateCertificate(certificate, name);
        else
            _InsertCertificate(certificate, name);
    }

    /// <summary>
    /// Expects a name already defaulted; both callers pass the resolved name.
    /// </summary>
    private void _InsertCertificate(Certificate certificate, string certificateName)
    {
        using var conn = new SqlConnection(_connectionString);
        conn.Execute(
            "INSERT INTO DocumentStore.ClientCertificates (TerminalId, CertificateName, CertificatePfx, PrivateKeySecretEncrypted) VALUES (@TerminalId, @CertificateName, @CertificatePfx, @PrivateKeySecretEncrypted)",
            new
            {
                TerminalId = _clientId,
                CertificateName = certificateName,
                CertificatePfx = certificate.CertificatePfx,
                PrivateKeySecretEncrypted = certificate.PrivateKeySecretEncrypted
            });
    }

    private Certificate GetCertificateInternal(string certificateName = null)
    {
        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;
        var parameters = new DynamicParameters();
        parameters.Add("@TerminalId", _clientId);
        parameters.Add("@CertificateName", name);

        using var conn = new SqlConnection(_connectionString);
        // Dapper splits each row at the PrivateKeySecretEncrypted column, so the first string is
        // the PFX and the second the encrypted password; the format is fixed to PFX and
        // OnlyPublicKey to false.
        var row = conn.Query<string, string, Certificate>(
            @"
                    SELECT CertificatePfx, PrivateKeySecretEncrypted
                    FROM DocumentStore.ClientCertificates
                    WHERE TerminalId = @TerminalId AND CertificateName = @CertificateName
                ", (pfx, secret) => new Certificate
            {
                CertificateFormat = CertificateFormat.PFX,
                CertificatePfx = pfx,
                OnlyPublicKey = false,
                PrivateKeySecretEncrypted = secret
            }, parameters, splitOn: "PrivateKeySecretEncrypted");

        // No matching row gives null, which the public readers turn into CertificateException.
        return row.FirstOrDefault();
    }

    /// <summary>
    /// Matches the same TerminalId and name pair that CertificateExists checked; if no row matches,
    /// the statement changes nothing and raises no error.
    /// </summary>
    private void UpdateCertificate(Certificate certificate, string certificateName)
    {
        var name = string.IsNullOrWhiteSpace(certificateName) ? DEFAULT_CERTICIATE_NAME : certificateName;

        using var conn = new SqlConnection(_connectionString);
        conn.Execute(
            "UPDATE DocumentStore.ClientCertificates SET CertificatePfx = @CertificatePfx, PrivateKeySecretEncrypted = @PrivateKeySecretEncrypted WHERE TerminalId = @TerminalId AND CertificateName = @CertificateName",
            new
            {
                TerminalId = _clientId,
                CertificateName = name,
                CertificatePfx = certificate.CertificatePfx,
                PrivateKeySecretEncrypted = certificate.PrivateKeySecretEncrypted
            });
    }
}
