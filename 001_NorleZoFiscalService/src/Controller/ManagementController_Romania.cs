/*
 * Exposes Romania's management API through the generic ManagementController_Flink bound to
 * Romanian types, and adds one GET action that exports a klen report for a range of z-report
 * numbers.
 */
namespace NorleZo.FiscalService.Controller
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using Base.Controllers;
	using Fiscalisation.Implementation.Romania;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.Extensions.Logging;

	[Route("/api/v1/management/romania")]
	public class ManagementController_Romania : ManagementController_Flink<TrustedFiscalModuleRomania, ClientConfiguration, RomaniaFiscalisationRequiredAttribute, RomaniaFiscalProperties>
	{
		#region contructor
		public ManagementController_Romania(ILogger<ManagementController_Romania> logger, TrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache) { }
		#endregion contructor

		/// <summary>
		/// The parameters carry no [FromRoute] or [FromQuery], so default model binding fills them,
		/// and the number range is passed as received to ExportKlen_Internal, which builds the file
		/// result.
		/// </summary>
		[HttpGet]
		[Route("{clientId}/reports/klen")]
		public FileStreamResult ExportKlen(
			[Required] Guid clientId,
			[Required]uint zReportNumberFrom,
			[Required]uint zReportNumberTo
		)
		{
			return base.ExportKlen_Internal(clientId, zReportNumberFrom, zReportNumberTo);
		}
	}
}
