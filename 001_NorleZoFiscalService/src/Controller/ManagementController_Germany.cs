namespace NorleZo.FiscalService.Controller
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.IO;
	using System.Linq;
	using Base.Controllers;
	using Fiscalisation.Configuration;
	using Fiscalisation.Implementation.Germany;
	using Fiscalisation.Implementation.Germany.Tse;
	using Fiscalisation.Implementation.Germany.Tse.Swissbit;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.Extensions.Logging;

	/// <summary>
	/// Management endpoints for German clients; unlike the per-client routes, the tse/{tseSerial}
	/// routes act on locally attached Swissbit devices by serial, without needing a configured
	/// client.
	/// </summary>
	[Route("/api/v1/management/germany")]
	[Authorize]
	public class ManagementController_Germany : BaseController
	{
		public ManagementController_Germany(ILogger<ManagementController_Germany> logger, Base.ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache) { }

		#region TSE commands

		[Route("tse")]
		[HttpGet]
		public SwissbitHardwareDevice[] ListLocalDevices()
		{
			return SwissbitHardwareDevice.GetLocalSecuritySystems().ToArray();
		}

		[Route("tse/{tseSerial}/selftest")]
		[HttpPost]
		public void RunSelfTest(
			[FromRoute][Required] string tseSerial,
			[FromQuery] string cashRegisterId = "SELFTEST",
			[FromQuery] bool forceSelfTest = false
		)
		{
			// Also rejects an empty string, which the Required attribute alone would not catch in
			// this check.
			if (String.IsNullOrEmpty(tseSerial)) throw new ArgumentNullException(nameof(tseSerial));

			// forceSelfTest is passed through here but not in RunSelfTestClient, which ignores it.
			tse_serial_function(tseSerial, swissbitHardware => swissbitHardware.RunSelfTest(cashRegisterId, forceSelfTest));
		}

		[Route("tse/{tseSerial}/factoryReset")]
		[HttpPost]
		public void FactoryReset(
			[FromRoute][Required] string tseSerial
		)
		{
			if (String.IsNullOrEmpty(tseSerial)) throw new ArgumentNullException(nameof(tseSerial));

			tse_serial_function(tseSerial, swissbitHardware => swissbitHardware.FactoryReset());
		}

		[Route("{clientId}/tse/connectTest")]
		[HttpPut]
		public void ConnectTest([FromRoute] Guid clientId)
		{
			// Guid.Empty is what model binding yields for a missing or unparseable route value, so
			// it is treated as absent.
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			// The out value is only usable when this returns true; an unknown client makes this
			// endpoint a silent no-op.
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

			// Unknown clients get an empty list instead of a not-found error.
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

			// Unknown clients report Offline rather than an error.
			return TseStatus.Offline;
		}

		[Route("{clientId}/tse/updateTime")]
		[HttpPut]
		public void UpdateTime([FromRoute] Guid clientId)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				fiscalModuleGermany.Tse.UpdateTime();
			}
		}

		[Route("{clientId}/tse/tar")]
		[HttpGet]
		public FileStreamResult ExportFullTar([FromRoute] Guid clientId, [FromQuery] bool deleteData = false)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				// The stream is handed to FileStreamResult and disposed by the framework after the
				// response, so it is not wrapped in using.
				var memory_stream = new MemoryStream();
				// Passing null here is kept as is; the returned value identifies what was exported
				// and is needed for the commit.
				var transactionNumbers_exportguid = fiscalModuleGermany.Tse.ExportFullTar(memory_stream, null);
				// The commit runs after the export has fully written into memory, so with
				// deleteData true the device data is removed only once the archive exists, though
				// before the client has received it.
				fiscalModuleGermany.Tse.CommitTarExport(transactionNumbers_exportguid, deleteData);

				// Rewind before returning, otherwise the response would start at the end and send
				// nothing.
				memory_stream.Seek(0, SeekOrigin.Begin);
				return new FileStreamResult(memory_stream, "application/octet-stream");
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/taxonomy")]
		[HttpGet]
		public FileStreamResult ExportTaxonomy([FromRoute] Guid clientId, [FromQuery][Required] DateTime fromDate, [FromQuery][Required] DateTime tillDate, [FromQuery] int type = 0)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			// Dates must lie after 2015-12-31 and not in the future, e.g. 2016-01-01 is accepted
			// and 2015-12-31 is rejected. The order of fromDate and tillDate is not checked.
			if (fromDate <= new DateTime(2015, 12, 31) || fromDate > DateTime.Now) throw new ArgumentOutOfRangeException();
			if (tillDate <= new DateTime(2015, 12, 31) || tillDate > DateTime.Now) throw new ArgumentOutOfRangeException();

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				var memory_stream = new MemoryStream();
				fiscalModuleGermany.ExportTaxonomy(memory_stream, fromDate, tillDate, type);

				memory_stream.Seek(0, SeekOrigin.Begin);
				return new FileStreamResult(memory_stream, "application/octet-stream");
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
			// Accepts -1 for all or any positive count; 0 and values below -1 are rejected, e.g.
			// -2 fails.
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
				// The null argument is kept as is.
				fiscalModuleGermany.ReplaceTse(tseDriver, forceReplace, null);
				return;
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/selftest")]
		[HttpPost]
		public void RunSelfTestClient(
			[FromRoute] Guid clientId,
			[FromQuery] string cashRegisterId = "SELFTEST",
			[FromQuery] bool forceSelfTest = false
		)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				fiscalModuleGermany.RunSelfTest(cashRegisterId);
				return;
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		[Route("{clientId}/tse/factoryReset")]
		[HttpPost]
		public void FactoryReset(
			[FromRoute] Guid clientId
		)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany) == false)
				throw new KeyNotFoundException($"Client with id '{clientId}' not found.");

			// Only Swissbit devices support factory reset; any other TSE driver is refused.
			if (fiscalModuleGermany.Tse is SwissbitHardware swissbitHardware)
			{
				swissbitHardware.FactoryReset();
			}
			else
			{
				throw new NotSupportedException("Factory reset only for swissbit supported.");
			}
		}

		[Route("{clientId}/tse/updateFirmware")]
		[HttpPost]
		public string TseFirmwareUpdate(
			[FromRoute] Guid clientId,
			[FromQuery][Required] string version
		)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));
			if (String.IsNullOrEmpty(version)) throw new ArgumentNullException(nameof(version));

			if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleGermany fiscalModuleGermany))
			{
				return fiscalModuleGermany.UpdateTseFirmware(version);
			}

			throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
		}

		/// <summary>
		/// Runs the action on the local Swissbit device whose serial matches exactly, stopping at
		/// the first match.
		/// </summary>
		private void tse_serial_function(string tseSerial, Action<SwissbitHardware> function)
		{
			if (String.IsNullOrEmpty(tseSerial))
				throw new ArgumentNullException(nameof(tseSerial));
			if (function == null)
				throw new ArgumentNullException(nameof(function));

			// The count only distinguishes "no devices at all" from "devices present but none
			// match" for the error message.
			int count = 0;
			foreach (SwissbitHardwareDevice device in SwissbitHardwareDevice.GetLocalSecuritySystems())
			{
				if (device.TseSerial == tseSerial)
				{
					// A fresh interface is created per call, bound to this controller's logger.
					function(device.CreateInterface(Logger));
					return;
				}
				count++;
			}
			if (count == 0)
				throw new KeyNotFoundException("No Tse found.");
			else
				throw new KeyNotFoundException($"Tse with serial {tseSerial} not found.");
		}
		#endregion TSE commands
	}
}
