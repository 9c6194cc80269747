/*
 * Carries a polling outcome: the pending and error flags ProcessResponse checks, error text,
 * service and state errors, the state date and per-document statuses.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Communication
{
    public class ResponseProcessResult
    {
        public string ErrorText { get; set; }
        public bool ResponseWasError { get; set; }
        public bool ResponseNotYetAvailable { get; set; }
        public ServiceOperationStatus OperationStatus { get; set; }
        public Error[] Errors { get; set; }
        public State State { get; set; }
        public Error[] StateErrors { get; set; }
        public DateTime StateDate { get; set; }
        /// <summary>
        /// ProcessResponse matches entries here by documentNumber, and a null array yields no
        /// response details.
        /// </summary>
        public DocumentStatus[] DocumentsStatuses { get; set; }
    }
}
