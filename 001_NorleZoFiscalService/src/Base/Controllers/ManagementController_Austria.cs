using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Austria.FonService;
using NorleZo.Fiscalisation.Implementation.Austria.Model;

namespace NorleZo.FiscalService.Base.Controllers
{
    /// <summary>
    /// Austrian clients (RKSV): the DEP exports and the FinanzOnline registrations of the
    /// signature certificate and the cash register.
    /// </summary>
    [Route("/api/v1/management/austria")]
    [Authorize]
    public class ManagementController_Austria : BaseController
    {
        public ManagementController_Austria(ILogger<ManagementController_Austria> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        #region DEP

        /// <summary>
        /// Gets the start receipt of the DEP in compact form.
        /// </summary>
        [Route("{clientId}/dep/startReceipt")]
        [HttpGet]
        public string GetStartReceipt([FromRoute] Guid clientId)
        {
            return _GetFiscalModuleAustria(clientId).GetStartReceipt();
        }

        /// <summary>
        /// Gets the month receipts (the last null receipt of each month) booked in the date range, compact.
        /// </summary>
        [Route("{clientId}/dep/monthReceipts")]
        [HttpGet]
        public List<string> GetMonthReceipts([FromRoute] Guid clientId, [FromQuery] DateTime? fromDate, [FromQuery] DateTime? tillDate)
        {
            return _GetFiscalModuleAustria(clientId).GetMonthReceipts(fromDate, tillDate);
        }

        /// <summary>
        /// Exports the DEP (data collection protocol) of the date range.
        /// </summary>
        [Route("{clientId}/dep")]
        [HttpGet]
        public Fiscalisation.Implementation.Austria.Dep.Dep ExportDep([FromRoute] Guid clientId, [FromQuery][Required] DateTime fromDate, [FromQuery][Required] DateTime tillDate)
        {
            return _GetFiscalModuleAustria(clientId).ExportDep(fromDate, tillDate);
        }

        /// <summary>
        /// Exports the §131 BAO file of the documents booked in the date range.
        /// </summary>
        [Route("{clientId}/dep131")]
        [HttpGet]
        public FileStreamResult ExportDep131([FromRoute] Guid clientId, [FromQuery][Required] DateTime fromDate, [FromQuery][Required] DateTime tillDate)
        {
            var fiscalModuleAustria = _GetFiscalModuleAustria(clientId);
            var memoryStream = new MemoryStream();
            fiscalModuleAustria.ExportDep131(fromDate, tillDate, memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            return new FileStreamResult(memoryStream, "application/octet-stream");
        }

        #endregion

        #region FinanzOnline

        /// <summary>
        /// Checks whether the signature certificate is registered on FinanzOnline.
        /// </summary>
        /// <param name="registerIfNot">Registers it when it is not.</param>
        [Route("{clientId}/fon/certificate")]
        [HttpGet]
        public List<SignatureDeviceActivated> GetSecurityCertificatesActivated([FromRoute] Guid clientId, [FromQuery] bool registerIfNot = false)
        {
            return _GetFiscalModuleAustria(clientId).GetSecurityCertificatesActivated(registerIfNot);
        }

        /// <summary>
        /// Registers the signature certificate on FinanzOnline.
        /// </summary>
        /// <param name="certificateSerial">Serial of the certificate (hex), the client's own when not given.</param>
        [Route("{clientId}/fon/certificate")]
        [HttpPost]
        public bool RegisterSecurityCertificate([FromRoute] Guid clientId, [FromQuery] string certificateSerial = null)
        {
            return _GetFiscalModuleAustria(clientId).RegisterSecurityCertificate(certificateSerial);
        }

        /// <summary>
        /// Recommissions the signature certificate on FinanzOnline.
        /// </summary>
        /// <param name="useConfiguration">Without it the serial is taken as given, with no fall-back to the client's certificate.</param>
        [Route("{clientId}/fon/certificate")]
        [HttpPut]
        public bool RecommissioningSecurityCertificate([FromRoute] Guid clientId, [FromQuery][Required] DateTime recommissionDate, [FromQuery] string certificateSerial = null, [FromQuery] bool useConfiguration = true)
        {
            return _GetFiscalModuleAustria(clientId).RecommissioningSecurityCertificate(recommissionDate, certificateSerial, useConfiguration);
        }

        /// <summary>
        /// Unregisters the signature certificate on FinanzOnline.
        /// </summary>
        [Route("{clientId}/fon/certificate")]
        [HttpDelete]
        public bool UnregisterSecurityCertificate([FromRoute] Guid clientId, [FromQuery] SecurityCertificateDropoutReason reason, [FromQuery] string certificateSerial = null, [FromQuery] DateTime? fromDate = null)
        {
            return _GetFiscalModuleAustria(clientId).UnregisterSecurityCertificate(reason, certificateSerial, fromDate);
        }

        /// <summary>
        /// Checks whether the cash register is registered on FinanzOnline.
        /// </summary>
        [Route("{clientId}/fon/cashregister")]
        [HttpGet]
        public bool GetCashRegisterActivated([FromRoute] Guid clientId, [FromQuery] bool expectedResponse)
        {
            return _GetFiscalModuleAustria(clientId).GetCashRegisterActivated(expectedResponse);
        }

        /// <summary>
        /// Registers the cash register on FinanzOnline.
        /// </summary>
        [Route("{clientId}/fon/cashregister")]
        [HttpPost]
        public bool RegisterCashRegister([FromRoute] Guid clientId)
        {
            return _GetFiscalModuleAustria(clientId).RegisterCashRegister();
        }

        /// <summary>
        /// Recommissions the cash register on FinanzOnline.
        /// </summary>
        [Route("{clientId}/fon/cashregister")]
        [HttpPut]
        public bool RecommissioningCashRegister([FromRoute] Guid clientId, [FromQuery][Required] DateTime recommissionDate)
        {
            return _GetFiscalModuleAustria(clientId).RecommissioningCashRegister(recommissionDate);
        }

        /// <summary>
        /// Unregisters the cash register on FinanzOnline.
        /// </summary>
        [Route("{clientId}/fon/cashregister")]
        [HttpDelete]
        public bool UnregisterCashRegister([FromRoute] Guid clientId, [FromQuery] CashRegisterDropoutReason reason, [FromQuery] DateTime? fromDate = null)
        {
            return _GetFiscalModuleAustria(clientId).UnregisterCashRegister(reason, fromDate);
        }

        /// <summary>
        /// Lets FinanzOnline check the last receipt of the DEP.
        /// </summary>
        [Route("{clientId}/fon/document")]
        [HttpGet]
        public bool CheckLastDocumentValidatedOnFon([FromRoute] Guid clientId)
        {
            return _GetFiscalModuleAustria(clientId).CheckLastDocumentValidatedOnFon();
        }

        /// <summary>
        /// Lets FinanzOnline check the given DEP receipt.
        /// </summary>
        [Route("{clientId}/fon/document/{depDocument}")]
        [HttpGet]
        public bool CheckDocumentValidatedOnFon([FromRoute] Guid clientId, [FromRoute] string depDocument)
        {
            // the path keeps an encoded '/' (%2F) of the document encoded
            return _GetFiscalModuleAustria(clientId).CheckDocumentValidatedOnFon(Uri.UnescapeDataString(depDocument));
        }

        #endregion

        private TrustedFiscalModuleAustria _GetFiscalModuleAustria(Guid clientId)
        {
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleAustria fiscalModuleAustria))
            {
                return fiscalModuleAustria;
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
    }
}
