/*
 * An XML-serializable data holder for a data supplier's name, location and comment, each a string
 * kept in its own backing field.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy.xml
{
    using System.Xml.Serialization;
    /// <summary>
    /// AnonymousType marks this class as the inline type of an element, so XmlSerializer emits no
    /// named schema type for it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DataSetDataSupplier {
        
        private string nameField;
        
        private string locationField;
        
        private string commentField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }
}
