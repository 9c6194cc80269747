namespace NorleZo.Fiscalisation.Implementation.Germany
{
    // Message types the module sends to the cloud (MessageApiModel.MessageTypeName is the class
    // name); the cloud renders the message from the parameters.

    /// <summary>
    /// The TSE fails for 24 hours: store number, terminal number, TSE serial, failing since.
    /// </summary>
    public class TseFailureWarningMessage { }

    /// <summary>
    /// The TSE works again: store number, terminal number, TSE serial.
    /// </summary>
    public class TseFailureRecoveredMessage { }

    /// <summary>
    /// The TSE certificate expires soon: store number, terminal number, TSE serial, expiry date.
    /// </summary>
    public class TseCertificateLifespanWarningMessage { }
}
