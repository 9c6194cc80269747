namespace NorleZo.Cloud.Shared.DebugInfoWriter
{
    /// <summary>
    /// Kind of debug entry being written; Undefined is the default value of the enum.
    /// </summary>
    public enum DebugInfoTypes
    {
        Undefined,
        Debug,
        Request,
        Response,
        ByteDebug,
        Encoding,
        ResponseDebug,
        FlinkCommand, // used by Shared/Flink (FlinkHttpClient)
        RawOutputBytes, // used by Shared/Flink
        RawOutputTransmissionEncoding, // used by Shared/Flink
        RawResponse, // used by Shared/Flink
        DataSentToCountryAuthority, // used by Croatia
        DataReceivedFromCountryAuthority // used by Croatia
    }
}
