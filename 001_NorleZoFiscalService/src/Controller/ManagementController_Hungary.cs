/*
 * Exposes management endpoints for a Hungarian fiscal module under /api/v1/management/hungary,
 * each requiring an authorized caller. Every action resolves the route's clientId to a
 * TrustedFiscalModuleHungary through GetFiscalModuleImplementation and forwards one call: four
 * POST commands (ping, USB mode on and off, document list printing) and one GET for the last
 * closing number. When the lookup fails, each action throws KeyNotFoundException naming the id.
 * There is no separate Guid.Empty check here, so an empty id goes to the lookup like any other.
 */
namespace NorleZo.FiscalService.Controller
{
	using System;
	using System.Collections.Generic;
	using Base.Controllers;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Mvc;
	using Fiscalisation.Implementation.Hungary;
	using Microsoft.Extensions.Logging;

	[Route("/api/v1/management/hungary")]
	[Authorize]
	public class ManagementController_Hungary : BaseController
	{
		#region contructor
		public ManagementController_Hungary(ILogger<ManagementController_Austria> logger, Base.ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache) { }
		#endregion contructor

		[HttpPost]
		[Route("{clientId}/commands/ping")]
		public void PingTaxAuthorityServer(
			[FromRoute]Guid clientId
		)
		{
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fiscalModuleHungary))
			{
				fiscalModuleHungary.PingTaxAuthorityServer();
			}
			else throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[HttpPost]
		[Route("{clientId}/commands/enableUsb")]
		public void EnableUsbMode(
			[FromRoute]Guid clientId
		)
		{
			// Enabling and disabling USB mode are separate endpoints that each forward one call,
			// and nothing here tracks the current mode.
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fiscalModuleHungary))
			{
				fiscalModuleHungary.EnableUsbMode();
			}
			else throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[HttpPost]
		[Route("{clientId}/commands/disableUsb")]
		public void DisableUsbMode(
			[FromRoute]Guid clientId
		)
		{
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fiscalModuleHungary))
			{
				fiscalModuleHungary.DisableUsbMode();
			}
			else throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[HttpPost]
		[Route("{clientId}/commands/printDocumentList/{fiscalDay}")]
		public void PrintDocumentList(
			[FromRoute]Guid clientId,
			[FromRoute]int fiscalDay
		)
		{
			// The fiscalDay value comes from the route as an int and is forwarded without a range
			// check.
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fiscalModuleHungary))
			{
				fiscalModuleHungary.PrintDocumentList(fiscalDay);
			}
			else throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[HttpGet]
		[Route("{clientId}/lastClosingNumber")]
		public int GetLastClosingNumber(
			[FromRoute]Guid clientId
		)
		{
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fiscalModuleHungary))
			{
				return fiscalModuleHungary.GetLastClosingNumber();
			}
			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}
	}
}
