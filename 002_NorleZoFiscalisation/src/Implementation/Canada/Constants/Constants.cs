namespace NorleZo.Fiscalisation.Implementation.Canada.Constants
{
    public static class Constants
    {
        public const string CertificateNameSev = "SRS";
        public const string CertificateNameWebSrm = "MEVWEB";
        /// <summary>
        /// A configured connection timeout below 5000 ms is meant to be raised to this floor.
        /// </summary>
        public const int MinConnectionTimeoutMs = 5000; // 5 second minimum connection timeout
        /// <summary>
        /// The default of 10000 ms is twice the minimum.
        /// </summary>
        public const int DefaultConnectionTimeoutMs = 10000; // 10 second default connection timeout
    }
}
