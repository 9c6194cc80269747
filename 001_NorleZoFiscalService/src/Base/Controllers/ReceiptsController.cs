using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Model.Receipts;

namespace NorleZo.FiscalService.Base.Controllers
{
    /// <summary>
    /// Digital receipts: a receipt file (multipart field "file") is uploaded to the cloud receipt
    /// store and the download url is returned. The derived controller sets the route.
    /// </summary>
    [Authorize]
    public abstract class ReceiptsController : BaseController
    {
        protected ReceiptsController(ILogger logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Uploads a digital receipt described by the form field receiptMetaData (json).
        /// </summary>
        [Route("{clientId}")]
        [HttpPost]
        public string UploadDigitalReceipt([FromRoute] Guid clientId, IFormFile file, [FromForm] string receiptMetaData)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));

            return GetTrustedFiscalModule(clientId).UploadDigitalReceipt(file.OpenReadStream(), string.IsNullOrEmpty(receiptMetaData) ? null : JsonConvert.DeserializeObject<ReceiptMetaData>(receiptMetaData));
        }

        /// <summary>
        /// Uploads a digital receipt for a stored document.
        /// </summary>
        [Route("{clientId}/{documentGuid}")]
        [HttpPost]
        public string UploadDigitalReceipt([FromRoute] Guid clientId, [FromRoute] Guid documentGuid, IFormFile file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));

            return GetTrustedFiscalModule(clientId).UploadDigitalReceipt(file.OpenReadStream(), documentGuid);
        }
    }
}
