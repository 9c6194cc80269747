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
        ResponseDebug
    }
}
