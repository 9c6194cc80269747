using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation;
using NorleZo.FiscalService.Models.FormData;
using System;

namespace NorleZo.FiscalService.Controller
{
	/// <summary>
	/// Base controller with logger, fiscal module cache
	/// </summary>
	public abstract class BaseController : ControllerBase
	{
		protected ILogger Logger;

		protected readonly TrustedFiscalModuleService FiscalModuleCache;

		protected BaseController(ILogger logger, TrustedFiscalModuleService fiscalModuleCache)
		{
			Logger = logger ?? throw new ArgumentNullException("logger");
			FiscalModuleCache = (fiscalModuleCache ?? throw new ArgumentNullException("fiscalModuleCache"));
		}

		/// <summary>
		/// Returns false instead of throwing when the client's module is of another implementation
		/// type.
		/// </summary>
		protected bool GetFiscalModuleImplementation<TFiscalModuleImplementation>(Guid clientId, out TFiscalModuleImplementation fiscalModuleImplementation) where TFiscalModuleImplementation : class, IFiscalModulImplementation
		{
			// An empty Guid is treated as a missing id.
			if (clientId == Guid.Empty)
			{
				throw new ArgumentNullException("clientId");
			}
			TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
			if (trustedFiscalModule.ModulImplementation is TFiscalModuleImplementation)
			{
				fiscalModuleImplementation = (TFiscalModuleImplementation)trustedFiscalModule.ModulImplementation;
				return true;
			}
			fiscalModuleImplementation = null;
			return false;
		}
	}
}
