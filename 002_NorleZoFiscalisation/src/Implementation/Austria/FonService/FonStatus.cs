/*
 * Mutable holder of three flags: client registration, and validation of the last and start
 * documents.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    public class FonStatus
    {
        public bool FiscalClientRegistered { get; set; }
        public bool LastDocumentValidation { get; set; }
        public bool StartDocumentValidation { get; set; }
    }
}
