/*
 * Forwards a client's status data to the IoT service as a device message once a few checks pass. A
 * missing client or access key is logged as a warning and dropped. A null model is dropped
 * silently. A model whose TerminalId does not match the client's UniqueClientId is logged as an
 * error and not sent.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.ClientStatus;

namespace NorleZo.Fiscalisation.ClientStatus;

public class IoTClientStatusReporter : IClientStatusReporter
{
    private readonly IotService _iotService;
    private readonly ILogger _logger;

    public IoTClientStatusReporter(IotService iotService, ILogger logger)
    {
        if (iotService == null)
        {
            throw new ArgumentNullException(nameof(iotService));
        }
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }
        _iotService = iotService;
        _logger = logger;
    }

    public void ReportStatus( FiscalClient fiscalClient, ClientStatusData model)
    {
        if (fiscalClient == null || string.IsNullOrWhiteSpace(fiscalClient.IotAccessKey))
        {
            _logger.LogWarning($"{nameof(IoTClientStatusReporter)} is called with no access key {fiscalClient?.UniqueClientId}");
            return;
        }
        if (model == null)
        {
            return;
        }
        // The terminal id is used as the device id when sending, so a mismatch would file the
        // status under another device.
        if (fiscalClient.UniqueClientId != model.TerminalId )
        {
            _logger.LogError($"{nameof(IoTClientStatusReporter)} is called with different client id {fiscalClient.UniqueClientId} - {model.TerminalId}");
            return;
        }
        _iotService.SendMessage(model.TerminalId, fiscalClient.IotAccessKey, model);
    }
}
