/*
 * Plain pair of a numeric Id and its display Caption.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    public class LegalForm
    {
        public int Id { get; set; }

        public string Caption { get; set; }
    }
}
