namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model
{
    /// <summary>
    /// Error details returned by the service instead of a successful result.
    /// </summary>
    public class ResponseError
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
