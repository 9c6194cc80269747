/*
 * Maps each Region value to its display name through one static dictionary, read by key for names
 * and scanned by value for the reverse lookup.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public static class Regions
    {
        public static string GetRegion(Region region)
        {
            // A region with no entry makes the indexer throw KeyNotFoundException. GetRegions uses
            // Select, which runs lazily, so that throw happens only when the result is enumerated.
            return RegionNames[region];
        }

        public static IEnumerable<string> GetRegions(IEnumerable<Region> regions)
        {
            return regions.Select(GetRegion);
        }

        public static Region? GetRegionFromName(string region)
        {
            var match = RegionNames.FirstOrDefault(x => x.Value == region);
            // When no name matches, FirstOrDefault returns the default pair, whose Value is null.
            // Every real entry has a non-null name, so this comparison cannot mistake a real match
            // for "not found". The match itself is ordinal and case-sensitive, so "araba" gives
            // null.
            if (match.Equals(default(KeyValuePair<Region, string>)))
            {
                return null;
            }
            return match.Key;
        }

        /// <summary>
        /// Each name spells its enum identifier exactly, so these strings equal Region.ToString()
        /// results.
        /// </summary>
        static readonly Dictionary<Region, string> RegionNames = new Dictionary<Region, string>
        {
            {Region.Araba, "Araba"},
            {Region.Bizkaia, "Bizkaia"},
            {Region.Gipuzkoa, "Gipuzkoa"},

            {Region.Andalusia, "Andalusia"},
            {Region.Aragon, "Aragon"},
            {Region.Asturias, "Asturias"},
            {Region.IslasBaleares, "IslasBaleares"},
            {Region.IslasCanarias, "IslasCanarias"},
            {Region.Cantabria, "Cantabria"},
            {Region.CastileyLeon, "CastileyLeon"},
            {Region.CastileLaMancha, "CastileLaMancha"},
            {Region.Catalonia, "Catalonia"},
            {Region.Extremadura, "Extremadura"},
            {Region.Galicia, "Galicia"},
            {Region.LaRioja, "LaRioja"},
            {Region.Madrid, "Madrid"},
            {Region.Murcia, "Murcia"},
            {Region.Valencia, "Valencia"},
            {Region.Ceuta, "Ceuta"},
            {Region.Melilla, "Melilla"},
            {Region.Navarre, "Navarre"}
        };
    }
}
