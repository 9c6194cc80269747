/*
 * Pairs a numeric legal-form id with its display caption.
 */
namespace NorleZo.Fiscalisation.Configuration
{
    public class LegalForm
    {
        public int Id { get; set; }
        public string Caption { get; set; }
    }
}
