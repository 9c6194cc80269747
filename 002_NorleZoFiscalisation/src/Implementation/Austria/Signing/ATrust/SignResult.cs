/*
 * JSON shape of the sign reply, reading its result field.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    class SignResult
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string Result { get; set; }
    }
}
