/*
 * Tax rate tables: a set valid from a date holds categories, each with labelled rates, and
 * VdcStatus carries the current set.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Serbia.Model
{
    public class StatusTaxCategory
    {
        public string Name { get; set; }
        public int CategoryType { get; set; }
        /// <summary>
        /// Has no initialiser, so it stays null until assigned.
        /// </summary>
        public List<StatusTaxRate> TaxRates { get; set; }
    }

    public class StatusTaxRate
    {
        public decimal Rate { get; set; }

        public string Label { get; set; }
    }

    public class StatusTaxRates
    {
        public DateTime ValidFrom { get; set; }

        public int GroupId { get; set; }

        public List<StatusTaxCategory> TaxCategories { get; set; }
    }
}
