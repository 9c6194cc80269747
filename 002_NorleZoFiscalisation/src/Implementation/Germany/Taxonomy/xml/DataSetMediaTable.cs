namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy.xml
{
    using System.Xml.Serialization;

    /// <summary>
    /// One table of a media in the GDPdU index.xml (only its name is modelled).
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DataSetMediaTable {
        
        private string nameField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
}
