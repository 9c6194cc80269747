namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Error body of a REST service; derived models map the members onto the service's JSON keys.
    /// </summary>
    public class ApiErrorModel
    {
        public virtual int StatusCode { get; set; }

        public virtual string Message { get; set; }
    }
}
