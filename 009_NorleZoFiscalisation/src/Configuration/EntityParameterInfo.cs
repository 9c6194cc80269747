namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Parameter that refers to an entity of a given type.
    /// </summary>
    public class EntityParameterInfo : ParameterInfo
    {
        /// <summary>
        /// Abstract type of reference value. Will be the same for all countries.
        /// </summary>
        public string EntityType { get; set; }
    }
}
