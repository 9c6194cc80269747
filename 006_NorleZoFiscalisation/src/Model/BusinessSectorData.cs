using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model
{
    /// <summary>
    /// A business sector a country supports, with the legislation that applies to it there.
    /// </summary>
    public class BusinessSectorData
    {
        public BusinessSector BusinessSector { get; init; }

        public string Remarks { get; init; }

        public List<BusinessSectorLegislations> Legislations { get; init; }
    }

    /// <summary>
    /// A law or regulation that applies to a business sector.
    /// </summary>
    public class BusinessSectorLegislations
    {
        public int Id { get; init; }

        public string Description { get; init; }
    }
}
