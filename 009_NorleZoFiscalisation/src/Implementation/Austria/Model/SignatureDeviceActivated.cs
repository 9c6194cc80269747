/*
 * Simple data holder pairing a certificate serial string with an activated flag; the parameterless
 * constructor leaves them null and false.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Model
{
    public class SignatureDeviceActivated
    {
        public SignatureDeviceActivated()
        {

        }

        public SignatureDeviceActivated(string certificateSerial, bool activated)
        {
            CertificateSerial = certificateSerial;
            Activated = activated;
        }

        public string CertificateSerial { get; set; }
        public bool Activated { get; set; }
    }
}
