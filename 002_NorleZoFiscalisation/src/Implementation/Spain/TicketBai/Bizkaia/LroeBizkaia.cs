/*
 * Plain string containers forming a small tree: LroeBizkaia holds con, apa and one LroeBizkaiaInte
 * and one LroeBizkaiaDrs. No member has serialization attributes, so default mapping uses these
 * lowercase names unchanged.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai.Bizkaia
{
    public class LroeBizkaia
    {
        public string con { get; set; }
        public string apa { get; set; }
        public LroeBizkaiaInte inte { get; set; }
        public LroeBizkaiaDrs drs { get; set; }
    }

    public class LroeBizkaiaInte
    {
        public string nif { get; set; }
        public string nrs { get; set; }
        public string ap1 { get; set; }
        public string ap2 { get; set; }
    }

    public class LroeBizkaiaDrs
    {
        public string mode { get; set; }
        public string ejer { get; set; }
    }
}
