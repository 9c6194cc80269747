/*
 * Holds one tax id's check outcome: the id, a result text and a validity flag.
 */
namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu.viewModels
{
    public class NifValidationResult
    {
        public string Nif { get; set; }
        public string Result { get; set; }
        public bool Valid { get; set; }
    }
}
