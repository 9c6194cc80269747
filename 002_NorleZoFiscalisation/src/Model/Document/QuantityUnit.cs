/*
 * The quantity unit of a position, identified by a string Id.
 */
using NorleZo.Fiscalisation.Implementation.Romania;
using System;

namespace NorleZo.Fiscalisation.Model.Document
{
    [Serializable]
    public class QuantityUnit
    {
        [RomaniaFiscalisationRequired]
        public string Id { get; set; }
    }
}
