/*
 * Holds an API key and its secret, rejecting null or empty values; the secret is kept as UTF-8
 * bytes and turned back into a string only through the internal ApiSecret property.
 */
using System;
using System.Text;

namespace NorleZo.Common
{
    public class ApiMemoryKey
    {
        private string _apiKey;
        private byte[] _apiSecret;

        public ApiMemoryKey(string apiKey, string apiSecret)
        {
            if (string.IsNullOrEmpty(apiKey)) throw new ArgumentNullException("apiKey");
            if (string.IsNullOrEmpty(apiSecret)) throw new ArgumentNullException("apiSecret");

            _apiKey = apiKey;
            _apiSecret = Encoding.UTF8.GetBytes(apiSecret);
        }

        public string ApiKey
        {
            get { return _apiKey; }
        }

        internal string ApiSecret
        {
            get { return Encoding.UTF8.GetString(_apiSecret); }
        }
    }
}
