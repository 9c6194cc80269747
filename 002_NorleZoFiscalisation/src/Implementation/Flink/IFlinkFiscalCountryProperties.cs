/*
 * Extends IFiscalCountryProperties with one extra member, TaxGroupMapping, a dictionary from
 * integer keys to integer values.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public interface IFlinkFiscalCountryProperties : IFiscalCountryProperties
    {
        Dictionary<int, int> TaxGroupMapping { get; }
    }
}
