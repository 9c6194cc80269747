/*
 * Exposes Poland's management API under /api/v1/management/poland by binding the generic
 * ManagementController_Flink to the Polish module, configuration, attribute and property types,
 * and it adds no actions of its own.
 */
namespace NorleZo.FiscalService.Controller
{
	using Base.Controllers;
	using Fiscalisation.Implementation.Poland;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.Extensions.Logging;

	[Route("/api/v1/management/poland")]
	public class ManagementController_Poland : ManagementController_Flink<TrustedFiscalModulePoland, ClientConfiguration, PolandFiscalisationRequiredAttribute, PolandFiscalProperties>
	{
		#region contructor
		public ManagementController_Poland(ILogger<ManagementController_Poland> logger, TrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache) { }
		#endregion contructor
	}
}
