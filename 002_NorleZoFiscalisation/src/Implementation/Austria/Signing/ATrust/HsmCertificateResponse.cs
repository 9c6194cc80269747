/*
 * Maps the certificate lookup's JSON field names onto the shared Certificate properties. Each
 * property is overridden only to attach a JsonProperty name, so the deserialized object can be
 * cached and used wherever a Certificate is expected.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    class HsmCertificateResponse : Certificate
    {
        [Newtonsoft.Json.JsonProperty("Signaturzertifikat")]
        public override string SignatureCertificate { get => base.SignatureCertificate; set => base.SignatureCertificate = value; }

        [Newtonsoft.Json.JsonProperty("Zertifizierungsstellen")]
        public override string[] CertificateAuthorities { get => base.CertificateAuthorities; set => base.CertificateAuthorities = value; }

        [Newtonsoft.Json.JsonProperty("Zertifikatsseriennummer")]
        public override string CertificateSerial { get => base.CertificateSerial; set => base.CertificateSerial = value; }

        /// <summary>
        /// This hex serial becomes the device Serial and is stamped onto signed receipt lines.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ZertifikatsseriennummerHex")]
        public override string CertificateSerialHex { get => base.CertificateSerialHex; set => base.CertificateSerialHex = value; }

        [Newtonsoft.Json.JsonProperty("algo")]
        public override string Algorithm { get => base.Algorithm; set => base.Algorithm = value; }
    }
}
