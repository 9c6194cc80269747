namespace NorleZo.Fiscalisation.Implementation.Austria.Model
{
    /// <summary>
    /// Represents the response to get the status if the signature device ist activated to regulate the calls.
    /// </summary>
    public class SignatureDeviceActivated
    {
        /// <summary>
        /// The parameterless constructor allows creation by deserializers.
        /// </summary>
        public SignatureDeviceActivated()
        {
        }

        /// <summary>
        /// Sets both properties at once, which is convenient for building a response directly.
        /// </summary>
        public SignatureDeviceActivated(string certificateSerial, bool activated)
        {
            this.CertificateSerial = certificateSerial;
            this.Activated = activated;
        }

        /// <summary>
        /// Gets or sets the certificate serial number.
        /// </summary>
        public string CertificateSerial { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether signature device is activated.
        /// </summary>
        public bool Activated { get; set; }
    }
}
