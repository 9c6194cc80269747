namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    internal class SoapResult<TResponse, TFault> where TResponse : class where TFault : class
    {
        internal TResponse Response { get; set; }
        internal TFault Fault { get; set; }
        internal string RawXml { get; set; }
        internal string RawRequestXml { get; set; }
        internal int StatusCode { get; set; }
        /// <summary>
        /// Success needs a deserialized response and no fault. A 2xx reply whose body did not match
        /// TResponse still counts as a failure.
        /// </summary>
        internal bool IsSuccess => Response != null && Fault == null;
    }
}
