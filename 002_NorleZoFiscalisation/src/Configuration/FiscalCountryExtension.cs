/*
 * Adds a membership test for fiscal countries: Germany.In(France, Germany) is true, and In() with
 * no arguments is false.
 */
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Configuration
{
    public static class FiscalCountryExtension
    {
        public static bool In(this FiscalCountry fiscalCountry, params FiscalCountry[] parameters)
        {
            if (parameters.Contains(fiscalCountry))
                return true;
            else
                return false;
        }
    }
}
