/*
 * Picks service addresses from two flags given at construction: QR code, enrolment and API base
 * hosts, plus paths derived from the base host. Each selector checks the certification flag first,
 * so it wins over the test flag. If neither flag is set, the production address is used. The test
 * and certification strings are currently identical for every service, so those two modes differ
 * only in which property is read. The flags are readonly, so each instance returns one fixed set
 * of addresses.
 */
namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils
{
    class WebSrmUrls
    {
        static string _urlQrCodeProd = @"https://qr.mev-web.ca?f=";
        static string _urlQrCodeTest = @"https://cnfr.qr.mev-web.ca?f=";
        static string _urlQrCodeCert = @"https://cnfr.qr.mev-web.ca?f=";

        static string _urlBaseMEVWEBProd = @"https://api.rq-fo.ca";
        static string _urlBaseMEVWEBTest = @"https://cnfr.api.rq-fo.ca";
        static string _urlBaseMEVWEBCert = @"https://cnfr.api.rq-fo.ca";
        
        static string _urlEnrolementProd = @"https://certificats.api.rq-fo.ca/enrolement";
        static string _urlEnrolementTest = @"https://certificats.cnfr.api.rq-fo.ca/enrolement";
        static string _urlEnrolementCert = @"https://certificats.cnfr.api.rq-fo.ca/enrolement";

        readonly bool _isTest;
        readonly bool _isCertification;

        internal static string UrlQrCodeProd => _urlQrCodeProd;
        internal static string UrlQrCodeTest => _urlQrCodeTest;
        internal static string UrlQrCodeCert => _urlQrCodeCert;

        /// <summary>
        /// These base-host properties are private, unlike the QR and enrolment ones. Callers reach
        /// them only through UrlBaseMEVWEB and the paths built on it.
        /// </summary>
        static string UrlBaseMEVWEBProd => _urlBaseMEVWEBProd;
        static string UrlBaseMEVWEBTest => _urlBaseMEVWEBTest;
        static string UrlBaseMEVWEBCert => _urlBaseMEVWEBCert;

        internal static string UrlEnrolementProd => _urlEnrolementProd;
        internal static string UrlEnrolementTest => _urlEnrolementTest;
        internal static string UrlEnrolementCert => _urlEnrolementCert;


        public WebSrmUrls(bool isTest, bool isCertification)
        {
            _isTest = isTest;
            _isCertification = isCertification;
        }

        /// <summary>
        /// Setting isTest=true and isCertification=true selects the certification address, the same
        /// as setting isCertification alone.
        /// </summary>
        internal string UrlQrCode => _isCertification ? UrlQrCodeCert : (_isTest ? UrlQrCodeTest : UrlQrCodeProd);
        internal string UrlBaseMEVWEB => _isCertification ? UrlBaseMEVWEBCert : (_isTest ? UrlBaseMEVWEBTest : UrlBaseMEVWEBProd);
        internal string UrlEnrolement => _isCertification ? UrlEnrolementCert : (_isTest ? UrlEnrolementTest : UrlEnrolementProd);

        /// <summary>
        /// Each path is the selected base host plus a fixed segment. For example, with
        /// isCertification=true, UrlDocument is the certification base host followed by
        /// "/document".
        /// </summary>
        internal string UrlCertificats => $"{UrlBaseMEVWEB}/certificats";
        internal string UrlUtilisateurs => $"{UrlBaseMEVWEB}/utilisateur";
        internal string UrlTransactions => $"{UrlBaseMEVWEB}/transaction";
        internal string UrlDocument => $"{UrlBaseMEVWEB}/document";
    }
}
