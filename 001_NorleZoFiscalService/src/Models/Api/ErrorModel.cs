using Microsoft.AspNetCore.Mvc;

namespace NorleZo.FiscalService.Models.Api
{
    /// <summary>
    /// Result for a failed request to the Fiscal Api
    /// </summary>
    public class ErrorModel
    {
        /// <summary>
        /// HttpStatusCode
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// OK or error message
        /// </summary>
        public string Message { get; set; }
    }
}
