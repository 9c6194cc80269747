/*
 * Builds a device command that carries a timestamp range, a transaction-number range and a client
 * id, passing 40960 to the base constructor. The constructor validates and stores the five values,
 * and the FormatCommandBytes override appends them to the inherited ByteStore in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;

public class TseCmdStartFilteredExport : TseCmdBase
{
    private readonly ulong _timestampStart;
    private readonly ulong _timestampEnd;
    private readonly ulong _transactionNumberStart;
    private readonly ulong _transactionNumberEnd;
    private readonly string _clientId;

    public TseCmdStartFilteredExport(ulong timestampStart, ulong timestampEnd, ulong transactionNumberStart,
        ulong transactionNumberNumberEnd, string clientId) : base(40960)
    {
        // Null and empty ids both raise ArgumentNullException; the 30-character cap keeps the
        // single length byte written later well inside the byte range.
        if (string.IsNullOrEmpty(clientId))
            throw new ArgumentNullException(nameof(clientId));
        if (clientId.Length > 30)
            throw new ArgumentException("Length of clientId must not exceed 30 characters.");

        _timestampStart = timestampStart;
        _timestampEnd = timestampEnd;
        _transactionNumberStart = transactionNumberStart;
        // The end of the transaction range arrives through the parameter named
        // transactionNumberNumberEnd.
        _transactionNumberEnd = transactionNumberNumberEnd;
        _clientId = clientId;
    }

    /// <summary>
    /// A new array is built on every read, so a caller that changes it does not affect later reads.
    /// </summary>
    public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
    {
        TseCommandStatusResponse.UnspecifiedInternalProcessError, TseCommandStatusResponse.InvalidCommandSyntax,
        TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
        TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
        TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
        TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
        TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
        TseCommandStatusResponse.WrongStateTseNotInitialized, TseCommandStatusResponse.InvalidParameter,
    };

    protected override void FormatCommandBytes()
    {
        // The four 64-bit range values go first, each converted by GetByteArrayFromNumber; they
        // are read by position, so their order must not change.
        ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_timestampStart));
        ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_timestampEnd));
        ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_transactionNumberStart));
        ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_transactionNumberEnd));
        // The id is length-prefixed: "POS1" yields the byte 4 followed by its four ASCII bytes.
        ByteStore.Add(Convert.ToByte(_clientId.Length));
        ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
    }
}
