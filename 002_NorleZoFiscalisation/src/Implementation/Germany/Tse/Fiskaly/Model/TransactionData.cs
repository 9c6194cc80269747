/*
 * Builds the innermost "raw" object of a transaction body, which holds the process type and the
 * request text as Base64. It is created either from a full request, which supplies both values, or
 * from a bare process type, which leaves the data value null.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model {
    public class TransactionData {
        private TseRequest _request;
        private string _processType;


        public TransactionData(TseRequest request) {
            _request = request ?? throw new ArgumentNullException("request");
        }

        public TransactionData(string processType) {
            _processType = processType;
        }

        [JsonProperty("process_type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type {
            // The request wins over the bare type. An empty bare type gives null, which Json.NET
            // then leaves out of the output.
            get {
                if (_request != null) {
                    return _request.ProcessType;
                } else if (!String.IsNullOrEmpty(_processType)) {
                    return _processType;
                } else {
                    return null;
                }
            }
        }

        [JsonProperty("process_data", NullValueHandling = NullValueHandling.Ignore)]
        [JsonRequired]
        public string Binary {
            // This is the UTF-8 bytes of the request text, Base64 encoded; for example, the text
            // "AB" becomes "QUI=".
            get {
                if (_request == null) {
                    return null;
                } else {
                    return Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(_request.ToString())
                    );
                } 
            }

           
        }
    }
    
}
