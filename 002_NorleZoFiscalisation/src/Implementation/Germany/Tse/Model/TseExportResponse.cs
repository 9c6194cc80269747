/*
 * Holds the export state, TSS id and exception text, bound to JSON by property name.
 */
using Newtonsoft.Json;
using System;


namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    public class TseExportResponse
    {
        public string State { get; set; }

        public Guid Tss_Id { get; set; }

        public string Exception { get; set; }
    }
}
