using System;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Information about entity parameters.
    /// </summary>
    public class EntityParameterInfo : ParameterInfo
    {        
        /// <summary>
        /// Type of entity (e.g. 'Cashpoint', 'Store')
        /// </summary>
        public string EntityType { get; set; }
    }
}
