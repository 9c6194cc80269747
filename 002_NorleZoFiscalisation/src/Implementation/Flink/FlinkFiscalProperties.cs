/*
 * Base for country property sets used with f-link: each subclass supplies a tax-group mapping from
 * int to int, and FiscalLineInterface is always false.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public abstract class FlinkFiscalProperties<TRequiredAttribute> : FiscalCountryPropertiesBase<TRequiredAttribute>, IFlinkFiscalCountryProperties
        where TRequiredAttribute : RequiredAttribute
    {
        public abstract Dictionary<int, int> TaxGroupMapping { get; }

        public override bool FiscalLineInterface => false;
    }
}
