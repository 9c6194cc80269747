namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    // Public: the Slovak communication keeps a result as XmlResponse through XmlSerializer, which takes only public types and members.
    public class SoapResult<TResponse, TFault> where TResponse : class where TFault : class
    {
        public TResponse Response { get; set; }
        public TFault Fault { get; set; }
        public string RawXml { get; set; }
        public string RawRequestXml { get; set; }
        public int StatusCode { get; set; }
        /// <summary>
        /// Success needs a deserialized response and no fault. A 2xx reply whose body did not match
        /// TResponse still counts as a failure.
        /// </summary>
        public bool IsSuccess => Response != null && Fault == null;
    }
}
