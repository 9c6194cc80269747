/*
 * Exposes TicketBAI file downloads for a Spanish fiscal module under /api/v1/management/spain,
 * each requiring an authorized caller. Both actions reject Guid.Empty, resolve the client to a
 * TrustedFiscalModuleSpain or throw KeyNotFoundException, and then hand a writer lambda to
 * _CreateFileStreamResult. That helper supplies a fresh MemoryStream, lets the lambda fill it,
 * rewinds it and wraps it as ticketBai.zip.
 */
namespace NorleZo.FiscalService.Controller
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Base.Controllers;
	using Fiscalisation.Implementation.Spain;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.Extensions.Logging;

	[Route("/api/v1/management/spain")]
	[Authorize]
	public class ManagementController_Spain : BaseController
	{
		#region contructor
		public ManagementController_Spain(ILogger<ManagementController_Spain> logger, Base.ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache) { }
		#endregion contructor

		[HttpGet]
		[Route("{clientId}/ticketBai")]
		[Produces("application/zip")]
		public FileStreamResult GetTicketBaiFiles(
			[FromRoute]Guid clientId,
			DateTime? fromDate,
			DateTime? tillDate
		)
		{
			if (clientId == Guid.Empty)
				throw new ArgumentNullException(nameof(clientId));
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain) == false)
				throw new KeyNotFoundException("Client not found.");

			// The fromDate and tillDate values are optional, and nulls are passed to the module
			// unchanged.
			return _CreateFileStreamResult((memoryStream) => fiscalModuleSpain.GetTicketBaiFiles(memoryStream, fromDate, tillDate));
		}

		[HttpGet]
		[Route("{clientId}/ticketBai/{documentNumber}")]
		public FileStreamResult GetTicketBaiFile(
			[FromRoute]Guid clientId,
			[FromRoute]string documentNumber
		)
		{
			if (clientId == Guid.Empty)
				throw new ArgumentNullException(nameof(clientId));
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain) == false)
				throw new KeyNotFoundException("Client not found.");

			return _CreateFileStreamResult((memoryStream) =>
				{
					int count = fiscalModuleSpain.GetTicketBaiFiles(memoryStream, documentNumber);
					// An empty match becomes KeyNotFoundException, raised inside the lambda before
					// any result is built.
					if (count == 0) throw new KeyNotFoundException("No data found.");
				}
			);
		}

		private FileStreamResult _CreateFileStreamResult(Action<MemoryStream> streamAction)
		{
			if (streamAction == null)
				throw new ArgumentNullException(nameof(streamAction));

			var memoryStream = new MemoryStream();
			streamAction(memoryStream);
			// Rewinding lets the response read the archive from its first byte rather than from
			// the end, where writing stopped.
			memoryStream.Seek(0, SeekOrigin.Begin);

			// Both actions get application/zip here, whether or not they declare [Produces].
			return new FileStreamResult(memoryStream, "application/zip")
			{
				FileDownloadName = "ticketBai.zip"
			};
		}
	}
}
