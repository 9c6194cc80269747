/*
 * An XML-serializable holder for a media name and the tables that belong to it.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy.xml
{
    using System.Xml.Serialization;
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DataSetMedia {
        
        private string nameField;
        
        private DataSetMediaTable[] tableField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Each array item is written as its own Table element directly inside the media element,
        /// with no wrapping array element; a null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Table")]
        public DataSetMediaTable[] Table {
            get {
                return this.tableField;
            }
            set {
                this.tableField = value;
            }
        }
    }
}
