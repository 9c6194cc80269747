/*
 * Plain data holder for one article: its id, caption and item group id.
 */
namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftArticle
    {
        public string ItemId { get; set; }
        public string ItemCaption { get; set; }
        public string ItemGroupId { get; set; }
    }
}
