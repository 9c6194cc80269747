namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    //
    // Summary:
    //     TSE Command status
    public enum TseCommandResultCode
    {
        //
        // Summary:
        //     Command executed and completed with some returned data
        CommandCompleted = byte.MaxValue,
        //
        // Summary:
        //     Command could not be completed.
        CommandNotCompleted = 254,
        //
        // Summary:
        //     Command places a response that could be retrieved using corresponding API later.
        CommandResponseAvailable = 253,
        //
        // Summary:
        //     Command send to cloud for later execution.
        CommandSendToCloud = 252
    }
}
