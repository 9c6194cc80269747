/*
 * Holds the tracking and request numbers returned after sending; ProcessIntermediateResponse
 * treats a non-empty RequestNumber as finished.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Communication
{
    public class ResponseIntermediateResult
    {
        public string TrackingNumber { get; set; }
        public string RequestNumber { get; set; }
    }
}
