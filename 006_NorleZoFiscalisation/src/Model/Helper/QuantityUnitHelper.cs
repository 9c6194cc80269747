/*
 * Maps each QuantityUnitIsoCode enum value to one prebuilt QuantityUnitIso record that holds a
 * description, a mixed-case unit code and an all-caps unit code, and answers lookups against that
 * fixed table. The table is built once when the static class is first used and nothing in the
 * class writes to it afterwards, so every method here only reads shared state. The two Try methods
 * do the same keyed lookup and differ only in which code string they copy out, while
 * GetQuantityUnits hands back a copy of all records. No call order is needed beyond the runtime's
 * own static initialisation.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model.Helper
{
    /// <summary>
    /// Holds a single private dictionary and three read-only accessors over it. Because the
    /// dictionary is filled by a collection initializer, each entry goes through Dictionary.Add, so
    /// a repeated enum key in the table throws ArgumentException during static initialisation, and
    /// the runtime then surfaces a TypeInitializationException on every later use of this class.
    /// Anyone adding a unit must give it a key not already in the table. The two code columns are
    /// not case variants of each other: Second is "s"/"S" but Siemens is "S"/"SIE", and Year is
    /// "a"/"ANN". So a code that is unique in one column may not be unique in the other.
    /// </summary>
    public static class QuantityUnitHelper
    {
        /// <summary>
        ///     Static dictionary of all units by type.
        /// </summary>
        private static readonly Dictionary<QuantityUnitIsoCode, QuantityUnitIso> _quantityUnitsByIso =
            new Dictionary<QuantityUnitIsoCode, QuantityUnitIso>
            {
                {
                    QuantityUnitIsoCode.Undefined,
                    new QuantityUnitIso {IsoCodeEnum = QuantityUnitIsoCode.Undefined}
                },
                {
                    QuantityUnitIsoCode.Percent,
                    new QuantityUnitIso
                        {IsoCodeEnum = QuantityUnitIsoCode.Percent, Description = "Percent", IsoCode = "%", IsoCodeAllCaps = "%"}
                },
                {
                    QuantityUnitIsoCode.Quantity,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Quantity,
                        Description = "Quantity",
                        IsoCode = "1",
                        IsoCodeAllCaps = "1"
                    }
                },
                {
                    QuantityUnitIsoCode.Ampere,
                    new QuantityUnitIso
                        {IsoCodeEnum = QuantityUnitIsoCode.Ampere, Description = "Ampere", IsoCode = "A", IsoCodeAllCaps = "A"}
                },
                {
                    QuantityUnitIsoCode.Year,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Year,
                        Description = "Year",
                        IsoCode = "a",
                        IsoCodeAllCaps = "ANN"
                    }
                },
                {
                    QuantityUnitIsoCode.Becquerel,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Becquerel,
                        Description = "Becquerel",
                        IsoCode = "Bq",
                        IsoCodeAllCaps = "BQ"
                    }
                },
                {
                    QuantityUnitIsoCode.BecquerelPerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.BecquerelPerCubicMeter,
                        Description = "Becquerel per cubic meter",
                        IsoCode = "Bq/m3",
                        IsoCodeAllCaps = "BQ/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.Coulomb,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Coulomb,
                        Description = "Coulomb",
                        IsoCode = "C",
                        IsoCodeAllCaps = "C"
                    }
                },
                {
                    QuantityUnitIsoCode.Candela,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Candela,
                        Description = "Candela",
                        IsoCode = "cd",
                        IsoCodeAllCaps = "CD"
                    }
                },
                {
                    QuantityUnitIsoCode.Celsius,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Celsius,
                        Description = "Celsius",
                        IsoCode = "Cel",
                        IsoCodeAllCaps = "CEL"
                    }
                },
                {
                    QuantityUnitIsoCode.Curie,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Curie,
                        Description = "Curie",
                        IsoCode = "Ci",
                        IsoCodeAllCaps = "CI"
                    }
                },
                {
                    QuantityUnitIsoCode.Day,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Day,
                        Description = "Day",
                        IsoCode = "d",
                        IsoCodeAllCaps = "D"
                    }
                },
                {
                    QuantityUnitIsoCode.Dekagram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Dekagram,
                        Description = "Dekagram",
                        IsoCode = "dag",
                        IsoCodeAllCaps = "DAG"
                    }
                },
                {
                    QuantityUnitIsoCode.CubicDekameter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.CubicDekameter,
                        Description = "Cubic Dekameter",
                        IsoCode = "dam3",
                        IsoCodeAllCaps = "DAM3"
                    }
                },
                {
                    QuantityUnitIsoCode.Degree,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Degree,
                        Description = "Degree",
                        IsoCode = "deg",
                        IsoCodeAllCaps = "DEG"
                    }
                },
                {
                    QuantityUnitIsoCode.Farad,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Farad,
                        Description = "Farad",
                        IsoCode = "F",
                        IsoCodeAllCaps = "F"
                    }
                },
                {
                    QuantityUnitIsoCode.Gram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Gram,
                        Description = "Gram",
                        IsoCode = "g",
                        IsoCodeAllCaps = "G"
                    }
                },
                {
                    QuantityUnitIsoCode.Gigabecquerel,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Gigabecquerel,
                        Description = "Gigabecquerel",
                        IsoCode = "GBq",
                        IsoCodeAllCaps = "GABQ"
                    }
                },
                {
                    QuantityUnitIsoCode.Gigajoule,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Gigajoule,
                        Description = "Gigajoule",
                        IsoCode = "GJ",
                        IsoCodeAllCaps = "GAJ"
                    }
                },
                {
                    QuantityUnitIsoCode.GigawattHour,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.GigawattHour,
                        Description = "Gigawatt Hour",
                        IsoCode = "GW.h",
                        IsoCodeAllCaps = "GAW.HR"
                    }
                },
                {
                    QuantityUnitIsoCode.Gray,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Gray,
                        Description = "Gray",
                        IsoCode = "Gy",
                        IsoCodeAllCaps = "GY"
                    }
                },
                {
                    QuantityUnitIsoCode.Henry,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Henry,
                        Description = "Henry",
                        IsoCode = "H",
                        IsoCodeAllCaps = "H"
                    }
                },
                {
                    QuantityUnitIsoCode.Hectare,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Hectare,
                        Description = "Hectare",
                        IsoCode = "har",
                        IsoCodeAllCaps = "HAR"
                    }
                },
                {
                    QuantityUnitIsoCode.Hour,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Hour,
                        Description = "Hour",
                        IsoCode = "h",
                        IsoCodeAllCaps = "HR"
                    }
                },
                {
                    QuantityUnitIsoCode.Hertz,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Hertz,
                        Description = "Hertz",
                        IsoCode = "Hz",
                        IsoCodeAllCaps = "HZ"
                    }
                },
                {
                    QuantityUnitIsoCode.Joule,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Joule,
                        Description = "Joule",
                        IsoCode = "J",
                        IsoCodeAllCaps = "J"
                    }
                },
                {
                    QuantityUnitIsoCode.JoulePerKilogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.JoulePerKilogram,
                        Description = "Joule Per Kilogram",
                        IsoCode = "J/kg",
                        IsoCodeAllCaps = "J/KG"
                    }
                },
                {
                    QuantityUnitIsoCode.JoulePerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.JoulePerCubicMeter,
                        Description = "Joule Per Cubic Meter",
                        IsoCode = "J/m3",
                        IsoCodeAllCaps = "J/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.Kelvin,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Kelvin,
                        Description = "Kelvin",
                        IsoCode = "K",
                        IsoCodeAllCaps = "K"
                    }
                },
                {
                    QuantityUnitIsoCode.Kilobecquerel,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Kilobecquerel,
                        Description = "Kilobecquerel",
                        IsoCode = "kBq",
                        IsoCodeAllCaps = "KBQ"
                    }
                },
                {
                    QuantityUnitIsoCode.Kilogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Kilogram,
                        Description = "Kilogram",
                        IsoCode = "kg",
                        IsoCodeAllCaps = "KG"
                    }
                },
                {
                    QuantityUnitIsoCode.KilogramPerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.KilogramPerCubicMeter,
                        Description = "Kilogram Per Cubic Meter",
                        IsoCode = "kg/m3",
                        IsoCodeAllCaps = "KG/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.KilogramPerSecond,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.KilogramPerSecond,
                        Description = "Kilogram Per Second",
                        IsoCode = "kg/s",
                        IsoCodeAllCaps = "KG/S"
                    }
                },
                {
                    QuantityUnitIsoCode.Kilojoule,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Kilojoule,
                        Description = "Kilojoule",
                        IsoCode = "kJ",
                        IsoCodeAllCaps = "KJ"
                    }
                },
                {
                    QuantityUnitIsoCode.KilojoulePerKilogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.KilojoulePerKilogram,
                        Description = "Kilojoule Per Kilogram",
                        IsoCode = "kJ/kg",
                        IsoCodeAllCaps = "KJ/KG"
                    }
                },
                {
                    QuantityUnitIsoCode.Kilometre,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Kilometre,
                        Description = "Kilometre",
                        IsoCode = "km",
                        IsoCodeAllCaps = "KM"
                    }
                },
                {
                    QuantityUnitIsoCode.SquareKilometre,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.SquareKilometre,
                        Description = "Square Kilometre",
                        IsoCode = "km2",
                        IsoCodeAllCaps = "KM2"
                    }
                },
                {
                    QuantityUnitIsoCode.Kilowatt,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Kilowatt,
                        Description = "Kilowatt",
                        IsoCode = "kW",
                        IsoCodeAllCaps = "KW"
                    }
                },
                {
                    QuantityUnitIsoCode.KilowattHour,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.KilowattHour,
                        Description = "Kilowatt Hour",
                        IsoCode = "kW.h",
                        IsoCodeAllCaps = "KW.HR"
                    }
                },
                {
                    QuantityUnitIsoCode.Liter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Liter,
                        Description = "Liter",
                        IsoCode = "l",
                        IsoCodeAllCaps = "L"
                    }
                },
                {
                    QuantityUnitIsoCode.LiterPerKilogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.LiterPerKilogram,
                        Description = "Liter Per Kilogram",
                        IsoCode = "l/kg",
                        IsoCodeAllCaps = "L/KG"
                    }
                },
                {
                    QuantityUnitIsoCode.Lumen,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Lumen,
                        Description = "Lumen",
                        IsoCode = "lm",
                        IsoCodeAllCaps = "LM"
                    }
                },
                {
                    QuantityUnitIsoCode.Lux,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Lux,
                        Description = "Lux",
                        IsoCode = "lx",
                        IsoCodeAllCaps = "LX"
                    }
                },
                {
                    QuantityUnitIsoCode.Meter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Meter,
                        Description = "Meter",
                        IsoCode = "m",
                        IsoCodeAllCaps = "M"
                    }
                },
                {
                    QuantityUnitIsoCode.SquareMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.SquareMeter,
                        Description = "Square Meter",
                        IsoCode = "m2",
                        IsoCodeAllCaps = "M2"
                    }
                },
                {
                    QuantityUnitIsoCode.CubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.CubicMeter,
                        Description = "Cubic Meter",
                        IsoCode = "m3",
                        IsoCodeAllCaps = "M3"
                    }
                },
                {
                    QuantityUnitIsoCode.CubicMeterPerSecond,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.CubicMeterPerSecond,
                        Description = "Cubic Meter Per Second",
                        IsoCode = "m3/s",
                        IsoCodeAllCaps = "M3/S"
                    }
                },
                {
                    QuantityUnitIsoCode.Megabecquerel,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Megabecquerel,
                        Description = "Megabecquerel",
                        IsoCode = "MBq",
                        IsoCodeAllCaps = "MABQ"
                    }
                },
                {
                    QuantityUnitIsoCode.Megajoule,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Megajoule,
                        Description = "Megajoule",
                        IsoCode = "MJ",
                        IsoCodeAllCaps = "MAJ"
                    }
                },
                {
                    QuantityUnitIsoCode.MegajoulePerKilogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MegajoulePerKilogram,
                        Description = "Megajoule Per Kilogram",
                        IsoCode = "MJ/kg",
                        IsoCodeAllCaps = "MAJ/KG"
                    }
                },
                {
                    QuantityUnitIsoCode.MegajoulePerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MegajoulePerCubicMeter,
                        Description = "Megajoule Per Cubic Meter",
                        IsoCode = "MJ/m3",
                        IsoCodeAllCaps = "MAJ/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.MegawattHour,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MegawattHour,
                        Description = "Megawatt Hour",
                        IsoCode = "MW.h",
                        IsoCodeAllCaps = "MAW.HR"
                    }
                },
                {
                    QuantityUnitIsoCode.Millicurie,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Millicurie,
                        Description = "Millicurie",
                        IsoCode = "mCi",
                        IsoCodeAllCaps = "MCI"
                    }
                },
                {
                    QuantityUnitIsoCode.Milligram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Milligram,
                        Description = "Milligram",
                        IsoCode = "mg",
                        IsoCodeAllCaps = "MG"
                    }
                },
                {
                    QuantityUnitIsoCode.MilligramPerGram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MilligramPerGram,
                        Description = "Milligram Per Gram",
                        IsoCode = "mg/g",
                        IsoCodeAllCaps = "MG/G"
                    }
                },
                {
                    QuantityUnitIsoCode.MilligramPerKilogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MilligramPerKilogram,
                        Description = "Milligram Per Kilogram",
                        IsoCode = "mg/kg",
                        IsoCodeAllCaps = "MG/KG"
                    }
                },
                {
                    QuantityUnitIsoCode.MilligramPerLiter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MilligramPerLiter,
                        Description = "Milligram Per Liter",
                        IsoCode = "mg/l",
                        IsoCodeAllCaps = "MG/L"
                    }
                },
                {
                    QuantityUnitIsoCode.MilligramPerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MilligramPerCubicMeter,
                        Description = "Milligram Per Cubic Meter",
                        IsoCode = "mg/m3",
                        IsoCodeAllCaps = "MG/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.MilligramPerTonne,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MilligramPerTonne,
                        Description = "Milligram Per Tonne",
                        IsoCode = "mg/t",
                        IsoCodeAllCaps = "MG/TNE"
                    }
                },
                {
                    QuantityUnitIsoCode.Minute,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Minute,
                        Description = "Minute",
                        IsoCode = "min",
                        IsoCodeAllCaps = "MIN"
                    }
                },
                {
                    QuantityUnitIsoCode.Milliliter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Milliliter,
                        Description = "Milliliter",
                        IsoCode = "ml",
                        IsoCodeAllCaps = "ML"
                    }
                },
                {
                    QuantityUnitIsoCode.Millimeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Millimeter,
                        Description = "Millimeter",
                        IsoCode = "mm",
                        IsoCodeAllCaps = "MM"
                    }
                },
                {
                    QuantityUnitIsoCode.Millimol,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Millimol,
                        Description = "Millimol",
                        IsoCode = "mmol",
                        IsoCodeAllCaps = "MMOL"
                    }
                },
                {
                    QuantityUnitIsoCode.Month,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Month,
                        Description = "Month",
                        IsoCode = "mo",
                        IsoCodeAllCaps = "MO"
                    }
                },
                {
                    QuantityUnitIsoCode.Mol,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Mol,
                        Description = "Mol",
                        IsoCode = "mol",
                        IsoCodeAllCaps = "MOL"
                    }
                },
                {
                    QuantityUnitIsoCode.Millisiemens,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Millisiemens,
                        Description = "Millisiemens",
                        IsoCode = "mS",
                        IsoCodeAllCaps = "MSIE"
                    }
                },
                {
                    QuantityUnitIsoCode.MillisiemensPerMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MillisiemensPerMeter,
                        Description = "Millisiemens Per Meter",
                        IsoCode = "mS/m",
                        IsoCodeAllCaps = "MSIE/M"
                    }
                },
                {
                    QuantityUnitIsoCode.Newton,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Newton,
                        Description = "Newton",
                        IsoCode = "N",
                        IsoCodeAllCaps = "N"
                    }
                },
                {
                    QuantityUnitIsoCode.Nanogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Nanogram,
                        Description = "Nanogram",
                        IsoCode = "ng",
                        IsoCodeAllCaps = "NG"
                    }
                },
                {
                    QuantityUnitIsoCode.NanogramPerLiter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.NanogramPerLiter,
                        Description = "Nanogram Per Liter",
                        IsoCode = "ng/l",
                        IsoCodeAllCaps = "NG/L"
                    }
                },
                {
                    QuantityUnitIsoCode.NanogramPerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.NanogramPerCubicMeter,
                        Description = "Nanogram Per Cubic Meter",
                        IsoCode = "ng/m3",
                        IsoCodeAllCaps = "NG/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.NanogramPerTonne,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.NanogramPerTonne,
                        Description = "Nanogram Per Tonne",
                        IsoCode = "ng/t",
                        IsoCodeAllCaps = "NG/TNE"
                    }
                },
                {
                    QuantityUnitIsoCode.Ohm,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Ohm,
                        Description = "Ohm",
                        IsoCode = "Ohm",
                        IsoCodeAllCaps = "OHM"
                    }
                },
                {
                    QuantityUnitIsoCode.Pascal,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Pascal,
                        Description = "Pascal",
                        IsoCode = "Pa",
                        IsoCodeAllCaps = "PAL"
                    }
                },
                {
                    QuantityUnitIsoCode.Picogram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Picogram,
                        Description = "Picogram",
                        IsoCode = "pg",
                        IsoCodeAllCaps = "PG"
                    }
                },
                {
                    QuantityUnitIsoCode.PicogramPerLiter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.PicogramPerLiter,
                        Description = "Picogram Per Liter",
                        IsoCode = "pg/l",
                        IsoCodeAllCaps = "PG/L"
                    }
                },
                {
                    QuantityUnitIsoCode.Radian,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Radian,
                        Description = "Radian",
                        IsoCode = "rad",
                        IsoCodeAllCaps = "RAD"
                    }
                },
                {
                    QuantityUnitIsoCode.Second,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Second,
                        Description = "Second",
                        IsoCode = "s",
                        IsoCodeAllCaps = "S"
                    }
                },
                {
                    QuantityUnitIsoCode.Siemens,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Siemens,
                        Description = "Siemens",
                        IsoCode = "S",
                        IsoCodeAllCaps = "SIE"
                    }
                },
                {
                    QuantityUnitIsoCode.SiemensPerMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.SiemensPerMeter,
                        Description = "Siemens Per Meter",
                        IsoCode = "S/m",
                        IsoCodeAllCaps = "SIE/M"
                    }
                },
                {
                    QuantityUnitIsoCode.Steradian,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Steradian,
                        Description = "Steradian",
                        IsoCode = "sr",
                        IsoCodeAllCaps = "SR"
                    }
                },
                {
                    QuantityUnitIsoCode.Sievert,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Sievert,
                        Description = "Sievert",
                        IsoCode = "Sv",
                        IsoCodeAllCaps = "SV"
                    }
                },
                {
                    QuantityUnitIsoCode.Tesla,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Tesla,
                        Description = "Tesla",
                        IsoCode = "T",
                        IsoCodeAllCaps = "T"
                    }
                },
                {
                    QuantityUnitIsoCode.Tonne,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Tonne,
                        Description = "Tonne",
                        IsoCode = "t",
                        IsoCodeAllCaps = "TNE"
                    }
                },
                {
                    QuantityUnitIsoCode.TonnePerHour,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.TonnePerHour,
                        Description = "Tonne Per Hour",
                        IsoCode = "t/h",
                        IsoCodeAllCaps = "TNE/HR"
                    }
                },
                {
                    QuantityUnitIsoCode.Terabecquerel,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Terabecquerel,
                        Description = "Terabecquerel",
                        IsoCode = "TBq",
                        IsoCodeAllCaps = "TRBQ"
                    }
                },
                {
                    QuantityUnitIsoCode.Microcurie,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Microcurie,
                        Description = "Microcurie",
                        IsoCode = "uCi",
                        IsoCodeAllCaps = "UCI"
                    }
                },
                {
                    QuantityUnitIsoCode.Microgram,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Microgram,
                        Description = "Microgram",
                        IsoCode = "ug",
                        IsoCodeAllCaps = "UG"
                    }
                },
                {
                    QuantityUnitIsoCode.MicrogramPerLiter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MicrogramPerLiter,
                        Description = "Microgram Per Liter",
                        IsoCode = "ug/l",
                        IsoCodeAllCaps = "UG/L"
                    }
                },
                {
                    QuantityUnitIsoCode.MicrogramPerCubicMeter,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.MicrogramPerCubicMeter,
                        Description = "MicrogramPerCubicMeter",
                        IsoCode = "ug/m3",
                        IsoCodeAllCaps = "UG/M3"
                    }
                },
                {
                    QuantityUnitIsoCode.Micromol,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Micromol,
                        Description = "Micromol",
                        IsoCode = "umol",
                        IsoCodeAllCaps = "UMOL"
                    }
                },
                {
                    QuantityUnitIsoCode.Volt,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Volt,
                        Description = "Volt",
                        IsoCode = "V",
                        IsoCodeAllCaps = "V"
                    }
                },
                {
                    QuantityUnitIsoCode.Watt,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Watt,
                        Description = "Watt",
                        IsoCode = "W",
                        IsoCodeAllCaps = "W"
                    }
                },
                {
                    QuantityUnitIsoCode.WattHour,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.WattHour,
                        Description = "Watt Hour",
                        IsoCode = "W.h",
                        IsoCodeAllCaps = "W.HR"
                    }
                },
                {
                    QuantityUnitIsoCode.Weber,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Weber,
                        Description = "Weber",
                        IsoCode = "Wb",
                        IsoCodeAllCaps = "WB"
                    }
                },
                {
                    QuantityUnitIsoCode.Week,
                    new QuantityUnitIso
                    {
                        IsoCodeEnum = QuantityUnitIsoCode.Week,
                        Description = "Week",
                        IsoCode = "wk",
                        IsoCodeAllCaps = "WK"
                    }
                }
            };

        /// <summary>
        ///     Tries to get an ISO code for this unit and returns true or false based on the result.
        /// </summary>
        /// <param name="unitIsoCode">The unit ISO code.</param>
        /// <param name="isoCode">The ISO code.</param>
        /// <returns>True if successful, False if not.</returns>
        public static bool TryGetIsoCode(QuantityUnitIsoCode unitIsoCode, out string isoCode)
        {
            // An out parameter must be assigned on every path before the method returns, and the
            // assignment below runs only on success. Setting null here first gives a failed lookup
            // a defined result. For example, an enum value with no entry, such as one cast from an
            // integer outside the table's keys, returns false with isoCode null. Without this line
            // the method would not compile.
            isoCode = null;
            // Looks the enum value up by key using the dictionary's default equality for the enum
            // type. There is no search by string and no fallback to a nearby unit. The Undefined
            // key is present in the table, so passing it succeeds. That entry sets only
            // IsoCodeEnum, so the code returned for it is whatever QuantityUnitIso gives an unset
            // IsoCode.
            var isSuccess = _quantityUnitsByIso.TryGetValue(unitIsoCode, out var unit);

            // Every value in the table is created with new in the initializer, so on success unit
            // refers to a real record and reading its property cannot hit a null record. Example
            // trace: KilowattHour finds its entry, isoCode becomes "kW.h", and the method returns
            // true. Second gives "s", and Siemens gives "S", so the result is case-sensitive and
            // callers must not fold it to one case.
            if (isSuccess)
                isoCode = unit.IsoCode;

            // The return value is the dictionary's own TryGetValue result passed straight through.
            // True means the key exists in the table, even when the copied code is unset, as for
            // Undefined. Callers who need a usable string should check isoCode as well as the
            // return value.
            return isSuccess;
        }

        /// <summary>
        ///     Same as the baseline TryGetIsoCode but returns a string representation of the Iso Code in all caps.
        /// </summary>
        public static bool TryGetIsoCodeAllCaps(this QuantityUnitIsoCode unitIsoCode, out string isoCode)
        {
            // This is declared with this on the enum parameter, so it can be called as
            // code.TryGetIsoCodeAllCaps(out var s). TryGetIsoCode has no this, so it must be
            // called through the class name. The null pre-assignment has the same role as in
            // TryGetIsoCode: a failed lookup leaves the out value null, and the out parameter is
            // definitely assigned on both paths.
            isoCode = null;
            // Same keyed lookup as TryGetIsoCode against the same shared table. A value found by
            // one method is always found by the other, so the two return the same boolean for any
            // input and differ only in the string they copy out.
            var isSuccess = _quantityUnitsByIso.TryGetValue(unitIsoCode, out var unit);

            // Copies the all-caps column instead of the mixed-case one. The all-caps forms keep
            // distinct codes where upper-casing the mixed-case code would not. Second gives "S"
            // while Siemens gives "SIE" rather than a second "S". Milligram gives "MG" while
            // Megajoule gives "MAJ", and Hour gives "HR" while Henry gives "H". So a caller must
            // take this column rather than calling ToUpper on the result of TryGetIsoCode.
            if (isSuccess)
                isoCode = unit.IsoCodeAllCaps;

            // As in TryGetIsoCode, true only means the key exists. For Undefined it can be true
            // with an unset code, so callers writing the code out should check isoCode as well.
            return isSuccess;
        }

        /// <summary>
        ///     Gets the quantity units.
        /// </summary>
        /// <returns>List&lt;NorleZo.Fiscalisation.Model.Helper.QuantityUnitIso&gt;.</returns>
        public static List<QuantityUnitIso> GetQuantityUnits()
        {
            // Copies the values into a new list on every call, so a caller adding or removing
            // items cannot change the table. The list includes the Undefined entry with its null
            // codes. Dictionary enumeration order is not guaranteed, so callers needing a fixed
            // order must sort.
            // Each call allocates a fresh list of all entries, so cache the result when it is
            // needed repeatedly.
            return new List<QuantityUnitIso>(_quantityUnitsByIso.Values);
        }
    }
}
