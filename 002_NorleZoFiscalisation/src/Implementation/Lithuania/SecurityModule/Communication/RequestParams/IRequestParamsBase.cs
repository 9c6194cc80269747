namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    /// <summary>
    /// The parameter part of a security-module request, sized and written by SmRequest.
    /// </summary>
    internal interface IRequestParamsBase
    {
        uint TotalDataSizeInBytes { get; }

        uint ToBytes(byte[] bytes, ref uint offset);
    }
}
