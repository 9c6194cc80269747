using System;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Warning state of the TSE kept in tse.warning.json: since when it fails, whether that was
    /// reported, and when the certificate lifespan warning was last sent.
    /// </summary>
    public class TseWarning
    {
        public DateTime? TseFailureDateTime { get; set; }

        public bool TseFailureInformationSent { get; set; }

        public DateTime? CertificateLifespanWarningSent { get; set; }
    }
}
