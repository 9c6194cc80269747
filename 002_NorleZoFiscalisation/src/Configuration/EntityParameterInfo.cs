namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Adds to ParameterInfo the entity level the parameter belongs to.
    /// </summary>
    public class EntityParameterInfo : ParameterInfo
    {
        /// <summary>
        /// Can be Store, Company, Terminal
        /// </summary>
        public string EntityType { get; set; }
    }
}
