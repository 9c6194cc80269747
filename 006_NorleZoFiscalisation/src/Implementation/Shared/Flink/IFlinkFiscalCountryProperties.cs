namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    using System.Collections.Generic;

    /// <summary>
    /// Adds a mapping from integer VAT percents to tax groups on top of the base country
    /// properties.
    /// </summary>
    public interface IFlinkFiscalCountryProperties : IFiscalCountryProperties
    {
        /// <summary>
        /// Mapping of FIM vat percents to tax group.
        /// </summary>
        Dictionary<int, int> TaxGroupMapping { get; }
    }
}
