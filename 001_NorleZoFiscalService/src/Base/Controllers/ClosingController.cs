using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Model;
using Document = NorleZo.Fiscalisation.Model.Document.Document;

namespace NorleZo.FiscalService.Base.Controllers
{
    /// <summary>
    /// Cash point closing of a client: opening stock, cash difference, cash lift, actual stock,
    /// cash point check and close, end of day document, last closing and whether a closing is due.
    /// </summary>
    [Route("/api/v1/closing")]
    [Authorize]
    public class ClosingController : BaseController
    {
        public ClosingController(ILogger<ClosingController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Gets the actual stock: the payments of the documents since the last closing, summed per payment.
        /// </summary>
        [Route("{clientId}/actualStock")]
        [HttpGet]
        public List<Payment> GetActualStock([FromRoute] Guid clientId)
        {
            return GetTrustedFiscalModule(clientId).ClosingGetActualStock();
        }

        /// <summary>
        /// Books the opening stock of the cash point.
        /// </summary>
        [Route("{clientId}/book/openingStock")]
        [HttpPost]
        public FiscalResponse BookOpeningStock([FromRoute] Guid clientId, [FromQuery] string userId, [FromQuery] string userCaption, [FromBody] List<Payment> openingStockPayment,
            [FromQuery] string documentNumber = null, [FromQuery] Guid? documentGuid = null, [FromQuery] string documentId = null)
        {
            return GetTrustedFiscalModule(clientId).ClosingBookOpeningBalance(new User(userId, userCaption), openingStockPayment, documentNumber, documentGuid, documentId);
        }

        /// <summary>
        /// Books a cash difference with its reason.
        /// </summary>
        [Route("{clientId}/book/cashDifference")]
        [HttpPut]
        public FiscalResponse BookCashDifference([FromRoute] Guid clientId, [FromQuery] string userId, [FromQuery] string userCaption, [FromBody] List<Payment> paymentToBook, [FromQuery] string reason = "",
            [FromQuery] string documentNumber = null, [FromQuery] Guid? documentGuid = null, [FromQuery] string documentId = null)
        {
            return GetTrustedFiscalModule(clientId).ClosingBookCashDifference(new User(userId, userCaption), paymentToBook, reason, documentNumber, documentGuid, documentId);
        }

        /// <summary>
        /// Books a cash lift.
        /// </summary>
        /// <param name="isStockAmount">The payments are the counted stock, checked against the actual stock, not the amounts to book.</param>
        [Route("{clientId}/book/cashLift")]
        [HttpPut]
        public FiscalResponse BookCashLift([FromRoute] Guid clientId, [FromQuery] string userId, [FromQuery] string userCaption, [FromBody] List<Payment> payments, [FromQuery] bool isStockAmount,
            [FromQuery] string documentNumber = null, [FromQuery] Guid? documentGuid = null, [FromQuery] string documentId = null)
        {
            return GetTrustedFiscalModule(clientId).ClosingBookCashLift(new User(userId, userCaption), payments, isStockAmount, documentNumber, documentGuid, documentId);
        }

        /// <summary>
        /// Compares the counted payments with the actual stock and returns the differences.
        /// </summary>
        [Route("{clientId}/cashpointCheck")]
        [HttpPost]
        public List<Payment> CashPointCheck([FromRoute] Guid clientId, [FromBody] List<Payment> paymentsToCheck)
        {
            return GetTrustedFiscalModule(clientId).ClosingCashPointCheck(paymentsToCheck);
        }

        /// <summary>
        /// Closes the cash point (end of day document).
        /// </summary>
        /// <param name="raiseCashDifferenceException">The close is aborted when the counted payments show a cash difference.</param>
        [Route("{clientId}/cashpointClose")]
        [HttpPost]
        public FiscalResponse CashPointClose([FromRoute] Guid clientId, [FromQuery] string userId, [FromQuery] string userCaption, [FromBody] List<Payment> paymentsToCheck = null, [FromQuery] bool raiseCashDifferenceException = false)
        {
            return GetTrustedFiscalModule(clientId).ClosingCashPointClose(new User(userId, userCaption), paymentsToCheck, raiseCashDifferenceException);
        }

        /// <summary>
        /// Gets the end of day document of the documents booked since the last closing.
        /// </summary>
        [Route("{clientId}/endofdayDocument")]
        [HttpGet]
        public Document GetEndOfDayDocument([FromRoute] Guid clientId)
        {
            TrustedFiscalModule module = GetTrustedFiscalModule(clientId);
            return module.GetEndOfDayDocument(module.FiscalClient);
        }

        /// <summary>
        /// Gets the time of the last closing, null if there is none.
        /// </summary>
        [Route("{clientId}/lastClosing")]
        [HttpGet]
        public DateTimeOffset? GetLastClosing([FromRoute] Guid clientId)
        {
            return GetTrustedFiscalModule(clientId).GetLastClosingDateTime();
        }

        /// <summary>
        /// Returns whether a closing is due.
        /// </summary>
        [Route("{clientId}/closingNecessary")]
        [HttpGet]
        public bool GetClosingNecessary([FromRoute] Guid clientId)
        {
            return GetTrustedFiscalModule(clientId).GetClosingNecessary(out _);
        }
    }
}
