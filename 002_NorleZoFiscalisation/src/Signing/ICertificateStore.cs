using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Signing
{
    /// <summary>
    /// Keeps a client's external certificates by name (null is the default certificate).
    /// </summary>
    public interface ICertificateStore
    {
        bool CertificateExists(string certificateName = null);

        X509Certificate2 GetCertificate(string certificateName = null);

        X509SignatureInterface GetSignatureInterface(string certificateName = null, string certificateAlias = null);

        void StoreCertificate(Certificate certificate, string certificateName = null);

        void StoreCertificate(Stream pfxStream, string pfxPassword, bool overwrite = false, string certificateName = null);
    }
}
