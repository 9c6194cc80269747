/*
 * Holds the body of a transaction call: its state, its client id and an optional schema that wraps
 * the transaction data. The two-argument constructor checks the client id and sets both fields.
 * The other two constructors chain to it, then build the schema either from a request or from a
 * checked process type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model {
    public class TransactionPayload {
        public TransactionPayload(Guid clientId, TransactionState state) {
            // An empty Guid counts as missing and is rejected as if it were null.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            this.State = state;
            this.ClientId = clientId;
        }
        
        public TransactionPayload(Guid clientId, TransactionState state, TseRequest request) : this(clientId, state) {
            if (request == null) {
                throw new ArgumentNullException("request");
            }
            
            Schema = new TransactionPayloadSchema(new TransactionData(request));
            _request = request;
        }
        
        public TransactionPayload(Guid clientId, TransactionState state, string processType) : this(clientId, state) {
            if (string.IsNullOrEmpty(processType)) {
                throw new ArgumentNullException("processType");
            }

            // Only these three exact strings pass; any other value, including case or spacing
            // variants, throws.
            if (processType != "Kassenbeleg-V1" && processType != "Bestellung-V1" && processType != "SonstigerVorgang") {
                throw new ArgumentOutOfRangeException("processType", "Possible types are \"Kassenbeleg - V1\", \"Bestellung - V1\" and \"SonstigerVorgang\"");
            }
            Schema = new TransactionPayloadSchema(new TransactionData(processType));
        }
        
        [JsonProperty("state") ]
        [JsonRequired]
        [JsonConverter(typeof(TransactionStateConverter))]
        public TransactionState State { get; private set; }
        

        [JsonRequired]
        [JsonProperty("client_id")]
        public Guid ClientId { get; private set; }

        /// <summary>
        /// Stays null when only the two-argument constructor ran, and is then written as JSON null.
        /// </summary>
        [JsonProperty("schema")]
        public TransactionPayloadSchema Schema { get; set; }
        private TseRequest _request;
    }
}
