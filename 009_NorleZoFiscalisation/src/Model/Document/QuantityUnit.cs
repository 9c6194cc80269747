/*
 * Serializable unit of measure identified by a string Id, which only the Romanian country-specific
 * check requires.
 */
using NorleZo.Fiscalisation.Implementation.Romania;
using System;

namespace NorleZo.Fiscalisation.Model.Document
{
    [Serializable]
    public class QuantityUnit
    {
        public QuantityUnit()
        { }

        public QuantityUnit(string id)
        {
            this.Id = id;
        }

        [RomaniaFiscalisationRequired]
        public String Id { get; set; }
    }
}
