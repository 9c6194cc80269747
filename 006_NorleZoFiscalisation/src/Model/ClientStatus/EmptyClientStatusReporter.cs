/*
 * Keeps the last reported status model in LastReport and passes it to the optional
 * OnStatusReported callback; the fiscal client argument is not used.
 */
using System;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model.ClientStatus
{
    public class EmptyClientStatusReporter  : IClientStatusReporter
    {
        public ClientStatusData LastReport { get; private set; }

        public void ReportStatus(FiscalClient fiscalClient, ClientStatusData model)
        {
            this.LastReport = model;
            this.OnStatusReported?.Invoke(model);
        }

        public Action<ClientStatusData> OnStatusReported { get; set; }
    }
}
