/*
 * Groups a SAS token, a refresh token and an access license id.
 */
namespace NorleZo.Fiscalisation.Cloud
{
    public class CloudTokenFile
    {
        public string SasToken { get; set; }
        public string RefreshToken { get; set; }
        public string AccessLicenseId { get; set; }
    }
}
