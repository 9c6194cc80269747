/*
 * Exposes management endpoints for a German fiscal module and its TSE, keyed by a client Guid in
 * the route. Each action rejects Guid.Empty with ArgumentNullException, asks
 * GetFiscalModuleImplementation for a TrustedFiscalModuleGermany, and forwards the call either to
 * that module or to its Tse. An unknown client is handled three ways: ConnectTest does nothing,
 * ListTseClientIds returns an empty list and GetTseStatus returns Disconnected, while every other
 * action throws KeyNotFoundException. The two export actions build their file in a MemoryStream
 * and rewind it before handing it to the response.
 */
namespace NorleZo.FiscalService.Base.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.IO;
	using System.Linq;
	using Fiscalisation.Configuration;
	using Fiscalisation.Implementation.Germany;
	using Fiscalisation.Implementation.Germany.Tse;
	using Fiscalisation.Implementation.Germany.Tse.Swissbit;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.Extensions.Logging;

	/// <summary>
	/// The class is abstract and has no route prefix of its own, so relative templates such as
	/// "{clientId}/tse/status" are only served through a derived controller, and every action
	/// requires an authorized caller.
	/// </summary>
	[Authorize]
	public abstract class ManagementController_Germany : BaseController
	{
		protected ManagementController_Germany(ILogger logger, Base.ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache) { }

		#region TSE commands

		[Route("{clientId}/tse/connectTest")]
		[HttpPut]
		public void ConnectTest([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			// There is no else branch, so for an unknown client the request ends without error and
			// no TSE is contacted.
			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				fiscalModuleGermany.Tse.ConnectTest();
			}
		}

		[Route("{clientId}/tse/listClients")]
		[HttpGet]
		public List<string> ListTseClientIds([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				return fiscalModuleGermany.Tse.ListRegisteredClients();
			}

			// Unknown clients get an empty list instead of an error, unlike the actions further
			// down.
			return new List<string>();
		}

		[Route("{clientId}/tse/status")]
		[HttpGet]
		public TseStatus GetTseStatus([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				return fiscalModuleGermany.Tse.Status;
			}

			// Unknown clients report Disconnected rather than an error.
			return TseStatus.Disconnected;
		}

		[Route("{clientId}/tse/tar")]
		[HttpGet]
		public FileStreamResult ExportFullTar([FromRoute] Guid clientId, [FromQuery] bool deleteData = false)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				var memoryStream = new MemoryStream();
				// The full TAR is written into the memory stream, and the returned export id ties
				// this export to the commit that follows.
				var exportId = fiscalModuleGermany.Tse.ExportFullTar(memoryStream, null);
				// The commit runs before the response is returned and receives deleteData; with
				// the default of false, deletion only happens when the query string asks for it.
				fiscalModuleGermany.Tse.CommitTarExport(exportId, deleteData);

				// Writing left the position at the end, so without this rewind the response would
				// stream from there and send an empty body.
				memoryStream.Seek(0, SeekOrigin.Begin);
				return new FileStreamResult(memoryStream, "application/octet-stream");
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/taxonomy")]
		[HttpGet]
		public FileStreamResult ExportTaxonomy([FromRoute] Guid clientId, [FromQuery][Required] DateTime fromDate, [FromQuery][Required] DateTime tillDate, [FromQuery] int type = 0)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			// Both dates must fall after 31 Dec 2015 and no later than the server's local current
			// time; for example, fromDate 2015-12-31 is rejected and 2016-01-01 is accepted. Each
			// date is checked on its own against this window.
			if (fromDate <= new DateTime(2015, 12, 31) || fromDate > DateTime.Now) throw new ArgumentOutOfRangeException();
			if (tillDate <= new DateTime(2015, 12, 31) || tillDate > DateTime.Now) throw new ArgumentOutOfRangeException();

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				var memoryStream = new MemoryStream();
				// The type value is 0 when the query omits it and is passed through unchanged.
				fiscalModuleGermany.ExportTaxonomy(memoryStream, fromDate, tillDate, type);

				memoryStream.Seek(0, SeekOrigin.Begin);
				return new FileStreamResult(memoryStream, "application/octet-stream");
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/listTransactions")]
		[HttpGet]
		public List<long> ListStartedTransactions([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				// The route's clientId is passed again as the argument to the TSE transaction
				// listing.
				return fiscalModuleGermany.Tse.ListStartedTransactions(clientId);
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/listTransactions")]
		[HttpDelete]
		public List<Fiscalisation.FiscalResponse> CancelStartedTransactions([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				// Cancellation goes through the fiscal module rather than through its Tse, and the
				// module's FiscalResponse list is returned directly.
				return fiscalModuleGermany.CancelOpenTransactions();
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/openOfflineSignatures/count")]
		[HttpGet]
		public int GetTseOpenofflineSignatureCount([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				return fiscalModuleGermany.GetTseOpenofflineSignatureCount();
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/openOfflineSignatures")]
		[HttpGet]
		public List<long> GetTseOpenOfflineSignatures([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				return fiscalModuleGermany.GetOpenOfflineSignatures();
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/openOfflineSignatures")]
		[HttpPut]
		public void ProcessTseOpenOfflineSignatures([FromRoute] Guid clientId, [FromQuery] int count)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));
			// Only -1 (process all) or a positive number is accepted: -2 and 0 are rejected, while
			// -1 and 5 pass.
			if (count < -1 || count == 0) throw new ArgumentOutOfRangeException(nameof(count), "Count must be -1 (process all) or greater 0.");

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				fiscalModuleGermany.ProcessTseOpenOfflineSignatures(count);
				return;
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/replace")]
		[HttpPut]
		public void ReplaceTse(
			[FromRoute] Guid clientId,
			[FromQuery][Required] TseDriver tseDriver,
			[FromQuery] bool forceReplace = false
		)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				fiscalModuleGermany.ReplaceTse(tseDriver, forceReplace, null);
				return;
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		#endregion TSE commands
	}
}
