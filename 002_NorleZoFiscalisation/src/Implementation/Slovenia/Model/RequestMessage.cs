/*
 * Builds the compact signed-token form header.payload.signature for an outgoing request. Header
 * and Message are serialized to JSON, UTF-8 encoded and base64url encoded. SignatureData joins the
 * two parts with a dot, and the caller must sign that text and set Signature before reading token
 * or calling ToJson. ToJson yields an object with only a token key, because every other property
 * is ignored.
 */
using System.Text;
using Newtonsoft.Json;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model
{
    public class RequestMessage<TRequest>
    {
        [JsonProperty]
        public string token => SignatureData() + '.' + Signature;

        [JsonIgnore]
        public JwtHeader Header { get; set; }

        /// <summary>
        /// SerializeObject uses the runtime type, so the extra properties of a derived header are
        /// included.
        /// </summary>
        [JsonIgnore]
        public string HeaderJson => JsonConvert.SerializeObject(Header);

        [JsonIgnore]
        public string HeaderSerialized => _getJwtBase64Url(HeaderJson);

        [JsonIgnore]
        public TRequest Message { get; set; }

        /// <summary>
        /// Dates are written to the second with no offset; the T stays a literal separator.
        /// </summary>
        [JsonIgnore]
        public string MessageJson => JsonConvert.SerializeObject(Message, new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-ddTHH:mm:ss"
        });

        [JsonIgnore]
        public string MessageSerialized => _getJwtBase64Url(MessageJson);

        [JsonIgnore]
        public string Signature { get; set; }

        public string SignatureData()
        {
            return HeaderSerialized + "." + MessageSerialized;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        private string _getJwtBase64Url(string objectToEncode)
        {
            return Base64UrlEncode.ToBase64UrlString(Encoding.UTF8.GetBytes(objectToEncode));
        }
    }
}
