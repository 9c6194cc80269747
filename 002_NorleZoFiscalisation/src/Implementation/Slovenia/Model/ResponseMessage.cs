/*
 * Reads a compact signed token received in a response. Token is split on dots into header, payload
 * and signature, and the first two parts are base64url decoded to UTF-8 JSON and deserialized on
 * demand. Each property read splits and decodes the token again, so Token must be set first.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model
{
    public class ResponseMessage<TResponse>
    {
        [JsonProperty]
        public string Token { get; set; }

        [JsonIgnore]
        public JwtHeader Header => JsonConvert.DeserializeObject<JwtHeader>(HeaderSerialized);

        [JsonIgnore]
        public string HeaderSerialized => Encoding.UTF8.GetString(Base64UrlEncode.FromBase64UrlString(_splitToken()[0]));

        [JsonIgnore]
        public TResponse Message => JsonConvert.DeserializeObject<TResponse>(MessageSerialized);

        [JsonIgnore]
        public string MessageSerialized => Encoding.UTF8.GetString(Base64UrlEncode.FromBase64UrlString(_splitToken()[1]));

        [JsonIgnore]
        public string Signature => _splitToken()[2];

        /// <summary>
        /// Helper method to split JWT into 3 parts.
        /// </summary>
        private string[] _splitToken()
        {
            // A null Token throws NullReferenceException here. For example, "a.b" gives two parts
            // and throws, while "a.b." passes with an empty signature.
            var parts = Token.Split('.');
            if (parts.Length != 3) throw new InvalidOperationException("Token not valid.");
            return parts;
        }
    }
}
