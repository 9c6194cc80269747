using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Signing
{
    /// <summary>
    /// A store of trusted certificates (with private keys), looked up by serial number or subject.
    /// </summary>
    public interface ITrustedCertificateStore
    {
        void StoreCertificate(byte[] certificatePfx, string pfxPassword);

        X509Certificate2Collection GetCertificateBySerialNumber(string serialNumber, bool validOnly = false);

        X509Certificate2Collection GetCertificates(string subjectName, bool validOnly = false);

        X509Certificate2Collection GetCertificates(Dictionary<string, string> subjectFilter, bool validOnly = false);

        void RemoveCertificate(X509Certificate2 certificate);
    }
}
