/*
 * Maps the fiskaly error body onto the shared error model. It adds code, and binds status_code and
 * message to base properties through overrides that only forward to the base values.
 */
using Newtonsoft.Json;
using RestSharp;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model
{
    public class ApiError : ApiErrorModel
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("status_code")]
        public override int StatusCode { get => base.StatusCode; set => base.StatusCode = value; }

        [JsonProperty("message")]
        public override string Message { get => base.Message; set => base.Message = value; }
    }
}
