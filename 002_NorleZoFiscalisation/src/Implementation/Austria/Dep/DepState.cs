/*
 * Mutable holder for a document number, running revenue and previous signature.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class DepState
    {
        public int DocumentNr { get; set; }
        public decimal ActualRevenue { get; set; }
        public string PreviousSignature { get; set; }
    }
}
