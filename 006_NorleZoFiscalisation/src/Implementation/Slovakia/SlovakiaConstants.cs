/*
 * Shared Slovak names and endpoints. The endpoint store is built from two service addresses. The
 * voucher field name and the three parameter names are plain strings that other code uses as keys.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;

namespace NorleZo.Fiscalisation.Implementation.Slovakia
{
    public static class SlovakiaConstants 
    {
        public static UrlStore Endpoint = new UrlStore("https://ekasa.financnasprava.sk/mdu/soap/services/v2", "https://iekasa.financnasprava.sk/mdu/soap/services/v2");

        /// <summary>
        /// Unlike the three names below, this is a mutable static field rather than a const.
        /// </summary>
        public static string VoucherIdFieldName = "VoucherId";

        public const string DkpCodeParameterName = "DkpCode";
        public const string GpsAxisXParameterName = "GpsAxisX";
        public const string GpsAxisYParameterName = "GpsAxisY";
    }
}
