/*
 * Exposes Germany-specific management endpoints for TSE devices along two paths. Endpoints keyed
 * by a TSE serial work on Swissbit hardware attached to this machine. ListLocalDevices returns the
 * scan directly. Self test and factory reset go through _TseSerialFunction, which finds the device
 * with that serial and hands a freshly created interface to the requested action. Endpoints keyed
 * by a client id instead resolve that client's German fiscal module through the inherited
 * GetFiscalModuleImplementation and act on its TSE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Germany.Tse;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/germany")]
    [Authorize]
    public class ManagementController_Germany : Base.Controllers.ManagementController_Germany
    {
        public ManagementController_Germany(ILogger<ManagementController_Germany> logger, ITrustedFiscalModuleService fiscalModuleCache) 
            : base(logger, fiscalModuleCache)
        {
        }

        [Route("tse")]
        [HttpGet]
        public SwissbitHardwareDevice[] ListLocalDevices()
        {
            // Materialises the device enumeration into an array, so the response reflects one scan
            // of the attached hardware.
            return SwissbitHardwareDevice.GetLocalSecuritySystems().ToArray();
        }
        [Route("tse/{tseSerial}/selftest")]
        [HttpPost]
        public void RunSelfTest([FromRoute][Required] string tseSerial, [FromQuery] string cashRegisterId = "SELFTEST", [FromQuery] bool forceSelfTest = false)
        {
            if (String.IsNullOrEmpty(tseSerial))
                throw new ArgumentNullException(nameof(tseSerial));
            // The lambda runs only once a device with a matching serial is found; cashRegisterId
            // falls back to SELFTEST when the query omits it.
            _TseSerialFunction(tseSerial, swissbitHardware => swissbitHardware.RunSelfTest(cashRegisterId, forceSelfTest));
        }
        [Route("tse/{tseSerial}/factoryReset")]
        [HttpPost]
        public void FactoryReset([FromRoute][Required] string tseSerial)
        {
            if (String.IsNullOrEmpty(tseSerial))
                throw new ArgumentNullException(nameof(tseSerial));
            // Uses the same serial lookup as RunSelfTest, so the reset is applied to the first
            // attached device whose serial matches exactly.
            _TseSerialFunction(tseSerial, swissbitHardware => swissbitHardware.FactoryReset());
        }

        #region remote
        [Route("{clientId}/tse/updateTime")]
        [HttpPut]
        public void UpdateTime([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            // The TSE clock update is issued only when a German module is resolved for the client;
            // otherwise the request completes without action.
            if (GetFiscalModuleImplementation(clientId,out TrustedFiscalModuleGermany fm))
            {
                fm.Tse.UpdateTime();
            }
        }

        [Route("{clientId}/tse/selftest")]
        [HttpPost]
        public void RunSelfTestClient([FromRoute] Guid clientId, [FromQuery] string cashRegisterId = "SELFTEST", [FromQuery] bool forceSelfTest=false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fm))
            {
                fm.RunSelfTest(cashRegisterId);
            }
            else
            {
                throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            }
        }
        [Route("{clientId}/tse/factoryReset")]
        [HttpPost]
        public void FactoryReset([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fm))
            {
                // Factory reset is tied to the Swissbit implementation, so a module whose TSE is
                // any other type is rejected with NotSupportedException rather than reset.
                if (fm.Tse is SwissbitHardware hardware)
                    hardware.FactoryReset();
                else
                    throw new NotSupportedException("Factory reset only for swissbit supported.");
            }
            else
            {
                throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            }
        }

        [Route("{clientId}/tse/updateFirmware")]
        [HttpPost]
        public string TseFirmwareUpdate([FromRoute] Guid clientId, [FromQuery][Required]string version)
        {   
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (String.IsNullOrEmpty(version))
                throw new ArgumentNullException(nameof(version));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fm))
            {
                // The string reported by the module's firmware update is passed back unchanged as
                // the response body.
                return fm.UpdateTseFirmware(version);
            }
            else
            {
                throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            }
        }
        #endregion

        #region matcher
        /// <summary>
        /// Scans the locally attached Swissbit devices for an exact, case-sensitive serial match
        /// and runs the action on an interface created with this controller's Logger. Only the
        /// first match is used, because the method returns right after invoking the action.
        /// </summary>
        private void _TseSerialFunction(string tseSerial, Action<SwissbitHardware> function)
        {
            if (String.IsNullOrEmpty(tseSerial))
                throw new ArgumentNullException(nameof(tseSerial));
            if(function==null)
                throw new ArgumentNullException(nameof(function));
            // Counts the devices scanned without a match, which lets the end of the method tell an
            // empty scan from a failed match.
            int errorCounter = 0;
            foreach (SwissbitHardwareDevice device in SwissbitHardwareDevice.GetLocalSecuritySystems())
            {
                if (device.TseSerial == tseSerial)
                {
                    function(device.CreateInterface(Logger));
                    return;
                }
                errorCounter++;
            }
            // Example: with no attached devices the loop never runs, the counter stays 0 and 'No
            // Tse found.' is thrown; with two devices and neither matching, it reaches 2 and the
            // serial-specific message is thrown instead.
            if (errorCounter == 0)
                throw new KeyNotFoundException($"No Tse found.");
            throw new KeyNotFoundException($"Tse with serial {tseSerial} not found.");
        }
        #endregion
    }
}
