namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Addresses of the vendor's cloud services. No configuration file names them, so each is
    /// read from an environment variable (NORLEZO_FISCALCLOUD_URL, NORLEZO_PRESIGNEDFUNCTION_URL,
    /// NORLEZO_IOT_HOST) and defaults to the local stand-in server.
    /// </summary>
    public static class NorleZoCloudUrl
    {
        /// <summary>
        /// Fiscal cloud REST API (management, masterdata, licensing, configuration, moveToCloud).
        /// </summary>
        public static string FiscalCloudServiceUrl { get; set; } =
            Environment.GetEnvironmentVariable("NORLEZO_FISCALCLOUD_URL") ?? "http://127.0.0.1:7680/api/v1/";

        /// <summary>
        /// Cloud functions without authentication (server time).
        /// </summary>
        public static string PresignedFunctionUrl { get; set; } =
            Environment.GetEnvironmentVariable("NORLEZO_PRESIGNEDFUNCTION_URL") ?? "http://127.0.0.1:7680/api/v1/functions/";

        /// <summary>
        /// Host name of the IoT hub the clients connect to as devices.
        /// </summary>
        public static string IotHost { get; set; } =
            Environment.GetEnvironmentVariable("NORLEZO_IOT_HOST") ?? "127.0.0.1:7680";
    }
}
