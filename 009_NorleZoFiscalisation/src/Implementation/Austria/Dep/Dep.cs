/*
 * Root of a JSON document whose required "Belege-Gruppe" array holds receipt groups.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class Dep
    {
        [JsonProperty("Belege-Gruppe")]
        [JsonRequired]
        public ReceiptGroup[] ReceiptGroups { get; set; }
    }
}
