/*
 * Certificate data shared across signing devices; every property is virtual so response types can
 * attach their own JSON names.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public class Certificate
    {
        public virtual string SignatureCertificate { get; set; }
        public virtual string[] CertificateAuthorities { get; set; }
        public virtual string CertificateSerial { get; set; }
        public virtual string CertificateSerialHex { get; set; }
        public virtual string Algorithm { get; set; }
    }
}
