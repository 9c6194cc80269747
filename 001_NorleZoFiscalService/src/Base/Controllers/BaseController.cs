/*
 * Gives API controllers a shared logger and fiscal module service, and looks up a client's fiscal
 * module through that service. GetTrustedFiscalModule throws on failure. The global exception
 * middleware turns that into HTTP 422 for an empty id and 404 for an unknown client.
 * GetFiscalModuleImplementation signals a missing or differently typed module by returning false.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Implementation;
using System;
using System.Collections.Generic;

namespace NorleZo.FiscalService.Base.Controllers
{
	/// <summary>
	/// Base controller with logger, fiscal module cache
	/// </summary>
	public abstract class BaseController : ControllerBase
	{
		protected ILogger Logger;

		protected readonly ITrustedFiscalModuleService FiscalModuleCache;

		protected BaseController(ILogger logger, ITrustedFiscalModuleService fiscalModuleCache)
		{
			// Both dependencies are required, so a null fails at construction instead of at the
			// first request.
			Logger = logger ?? throw new ArgumentNullException("logger");
			FiscalModuleCache = (fiscalModuleCache ?? throw new ArgumentNullException("fiscalModuleCache"));
		}

		/// <summary>
		/// The module of a client; an empty id or an unknown client throws.
		/// </summary>
		protected TrustedFiscalModule GetTrustedFiscalModule(Guid clientId)
		{
			if (clientId == Guid.Empty)
			{
				throw new ArgumentNullException("clientId");
			}
			TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
			if (trustedFiscalModule == null)
			{
				throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
			}
			return trustedFiscalModule;
		}

		/// <summary>
		/// Looks up the module with an empty API key and secret. It returns true only when the
		/// module exists and its implementation is of the requested type. An unknown client gives
		/// false and a null out value rather than an exception, though an empty id still throws.
		/// </summary>
		protected bool GetFiscalModuleImplementation<TFiscalModuleImplementation>(Guid clientId, out TFiscalModuleImplementation fiscalModuleImplementation) where TFiscalModuleImplementation : class, IFiscalModulImplementation
		{
			if (clientId == Guid.Empty)
			{
				throw new ArgumentNullException("clientId");
			}
			TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
			if (trustedFiscalModule?.ModulImplementation is TFiscalModuleImplementation)
			{
				fiscalModuleImplementation = (TFiscalModuleImplementation)trustedFiscalModule.ModulImplementation;
				return true;
			}
			fiscalModuleImplementation = null;
			return false;
		}
	}
}
