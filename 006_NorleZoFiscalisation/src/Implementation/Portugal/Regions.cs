/*
 * Maps Portugal's Region values to display names and back, ignoring letter case when looking up by
 * name.
 */
namespace NorleZo.Fiscalisation.Implementation.Portugal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class Regions
    {
        private static Dictionary<Region, string> RegionNames = new Dictionary<Region, string>
        {
            {Region.Acores, "Acores" },
            {Region.Madeira, "Madeira" },
            {Region.Portugal, "Portugal" }
        };

        public static string GetRegion(Region region)
        {
            // Throws KeyNotFoundException for a Region value that is not in the map.
            return RegionNames[region];
        }

        public static IEnumerable<string> GetRegions(IEnumerable<Region> regions)
        {
            // The mapping is lazy; GetRegion runs per item when the result is enumerated.
            return regions.Select(GetRegion);
        }

        public static Region? GetRegionFromName(string region)
        {
            if (String.IsNullOrWhiteSpace(region))
            {
                return null;
            }

            var element = RegionNames
                            .Where(x => x.Value.ToUpper() == region.ToUpper())
                            .FirstOrDefault();

            // With no match, FirstOrDefault yields the default pair, which is recognised here and
            // turned into null; "madeira" matches Madeira.
            if (element.Equals(default(KeyValuePair<Region,string>)))
            {
                return null;
            }

            return element.Key;
        }
    }
}
