/*
 * Pairs a command's coarse completion code with its detailed status response.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public interface ITseCommandResponse
    {
        TseCommandResultCode ResultCode { get; }

        TseCommandStatusResponse CommandResponse { get; }
    }
}
