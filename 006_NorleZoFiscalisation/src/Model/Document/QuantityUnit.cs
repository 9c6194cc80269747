namespace NorleZo.Fiscalisation.Model.Document
{
    using System;
    using System.Xml.Serialization;

    using NorleZo.Fiscalisation.Implementation.Romania;

    /// <summary>
    /// Concrete unit for quantity.
    /// </summary>
    [Serializable()]
    public class QuantityUnit
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuantityUnit"/> class.
        /// </summary>
        public QuantityUnit()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuantityUnit"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public QuantityUnit(string id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Gets/Sets custom unique identifier for the unit who measures this quantity (e.g. MCOU)
        /// </summary>
        [RomaniaFiscalisationRequired]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the uom ISO code.
        /// </summary>
        public QuantityUnitIsoCode? IsoCode { get; set; }
    }
}
