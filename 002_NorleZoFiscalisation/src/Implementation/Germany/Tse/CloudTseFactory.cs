/*
 * Builds a cloud TSE driver from a stored TSE configuration, picking the concrete type from the
 * configured driver and filling its constructor from named configuration parameters. The caller
 * gets a TseBase, or null when the driver is not one of the three handled here.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
	public static class CloudTseFactory
	{
		public static TseBase CreateCloudTse(TseConfiguration tseConfig, Guid clientId, ILogger logger, string uniqueCashRegisterId, bool isTest, ProxyConfiguration? proxyConfiguration = null)
		{
			if (tseConfig == null) throw new ArgumentNullException(nameof(tseConfig));

			switch (tseConfig.TseDriver)
			{
				case TseDriver.Fiskaly:
					// Prefers the textual TseId; if it is null or empty, falls back to TseGuid as
					// a string, and to an empty string when neither is set.
					var fiskalyTseId = !string.IsNullOrEmpty(tseConfig.TseId) ? tseConfig.TseId: ((tseConfig.TseGuid!= null && tseConfig.TseGuid.HasValue) ? tseConfig.TseGuid.Value.ToString() : String.Empty);
					return new FiskalyCloud(
						fiskalyApiKey: tseConfig.GetTseParameter(clientId, "apiKey", false),
						fiskalyApiSecret: tseConfig.GetTseParameter(clientId, "apiSecret", false),
						tssId:fiskalyTseId ,
						clientId: clientId,
						logger: logger,
						uniqueCashRegisterId: uniqueCashRegisterId,
						fiskalyAdminPin: tseConfig.GetTseParameter(clientId, "tseAdminPin", false),
						proxyConfiguration: proxyConfiguration,
						connectionTimeout:tseConfig.GetTseParameter(clientId, "tseConnectionTimeout", true));
				
				case TseDriver.SwissbitCloud:
					// Reads parameters directly with First, so a missing TseConfiguredSerial,
					// ErsCode or connectorUrl entry throws InvalidOperationException; names match
					// case-sensitively.
					return new SwissbitCloudTse(
						clientId:clientId, 
						tseSerial:tseConfig.TseParameter.First(f => f.ParameterName == "TseConfiguredSerial").ParameterValue, 
						logger:logger,
						ersCode:tseConfig.TseParameter.First(f => f.ParameterName == "ErsCode").ParameterValue,
						uniqueCashRegisterId:uniqueCashRegisterId,connectorUrl :tseConfig.TseParameter.First(f => f.ParameterName == "connectorUrl").ParameterValue);
				
				case TseDriver.SwissbitCloud2:
					// The command timeout is the fixed value 30000 rather than a configuration
					// value, and isTest reaches only this driver.
					return new SwissbitCloud2Tse(
						tseSerialNumber: tseConfig.GetTseParameter(clientId, "tseSerialNumber", false),
						tseAccessToken: tseConfig.GetTseParameter(clientId, "tseAccessToken", false),
						clientId: clientId,
						logger: logger,
						uniqueCashRegisterId: uniqueCashRegisterId,
						isTest:isTest,
						commandTimeout: 30000,
						proxyConfiguration: proxyConfiguration);
				
				default:
					break;
			}

			// Any other driver value reaches this point, so callers must handle a null result.
			return null;
		}
	}
}
