namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud
{
    /// <summary>
    /// TSE details (not all details returned, most important details shown)
    /// </summary>
    public class TssDetails
    {
        /// <summary>
        /// Serial number
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// Serial number represented in hexadecimal format (for DSFinV-K)
        /// </summary>
        public string SerialNumberHex { get; set; }
        /// <summary>
        /// Algorithm in use
        /// </summary>
        public string Algorithm { get; set; }
        /// <summary>
        /// Time format in use
        /// </summary>
        public string TimeFormat { get; set; }
        /// <summary>
        /// Encoding in use
        /// </summary>
        public string Encoding { get; set; }
        /// <summary>
        /// Public key
        /// </summary>
        public string PublicKey { get; set; }
        /// <summary>
        /// TSE leaf certificate
        /// </summary>
        public string LeafCertificate { get; set; }
    }
}
