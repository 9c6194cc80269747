/*
 * Units of measure for quantities, held as plain integers: three special entries, then units
 * numbered 3 to 95 with no gaps. Unlike several sibling enums, it declares no serializer
 * attributes and holds no ISO code text.
 */
namespace NorleZo.Fiscalisation.Model.Document;

public enum QuantityUnitIsoCode
{
    #region Special definitions

    /// <summary>
    /// Being 0, Undefined is what an unset field of this type holds.
    /// </summary>
    Undefined = 0,
    Percent = 1,
    /// <summary>
    /// Quantity (UN/ECE recommendation 20 'Packaging codes')
    /// </summary>
    Quantity = 2,

    #endregion

    /// <summary>
    /// Units start at 3, right after the special definitions, and each number is one above the
    /// previous; inserting a unit mid-list would shift every later value, e.g. Kilogram would move
    /// from 30 to 31.
    /// </summary>
    Ampere = 3,
    Year = 4,
    Becquerel = 5,
    BecquerelPerCubicMeter = 6,
    Coulomb = 7,
    Candela = 8,
    Celsius = 9,
    Curie = 10,
    Day = 11,
    Dekagram = 12,
    CubicDekameter = 13,
    Degree = 14,
    Farad = 15,
    Gram = 16,
    Gigabecquerel = 17,
    Gigajoule = 18,
    GigawattHour = 19,
    Gray = 20,
    Henry = 21,
    Hectare = 22,
    Hour = 23,
    Hertz = 24,
    Joule = 25,
    JoulePerKilogram = 26,
    JoulePerCubicMeter = 27,
    Kelvin = 28,
    Kilobecquerel = 29,
    /// <summary>
    /// Gram (16) and Kilogram (30) are separate members; no conversion factor between them is held
    /// here.
    /// </summary>
    Kilogram = 30,
    KilogramPerCubicMeter = 31,
    KilogramPerSecond = 32,
    Kilojoule = 33,
    KilojoulePerKilogram = 34,
    Kilometre = 35,
    SquareKilometre = 36,
    Kilowatt = 37,
    KilowattHour = 38,
    Liter = 39,
    LiterPerKilogram = 40,
    Lumen = 41,
    Lux = 42,
    Meter = 43,
    SquareMeter = 44,
    CubicMeter = 45,
    CubicMeterPerSecond = 46,
    Megabecquerel = 47,
    Megajoule = 48,
    MegajoulePerKilogram = 49,
    MegajoulePerCubicMeter = 50,
    MegawattHour = 51,
    Millicurie = 52,
    Milligram = 53,
    MilligramPerGram = 54,
    MilligramPerKilogram = 55,
    MilligramPerLiter = 56,
    MilligramPerCubicMeter = 57,
    MilligramPerTonne = 58,
    Minute = 59,
    Milliliter = 60,
    Millimeter = 61,
    Millimol = 62,
    Month = 63,
    Mol = 64,
    Millisiemens = 65,
    MillisiemensPerMeter = 66,
    Newton = 67,
    Nanogram = 68,
    NanogramPerLiter = 69,
    NanogramPerCubicMeter = 70,
    NanogramPerTonne = 71,
    Ohm = 72,
    Pascal = 73,
    Picogram = 74,
    PicogramPerLiter = 75,
    Radian = 76,
    Second = 77,
    Siemens = 78,
    SiemensPerMeter = 79,
    Steradian = 80,
    Sievert = 81,
    Tesla = 82,
    Tonne = 83,
    TonnePerHour = 84,
    Terabecquerel = 85,
    Microcurie = 86,
    Microgram = 87,
    MicrogramPerLiter = 88,
    MicrogramPerCubicMeter = 89,
    Micromol = 90,
    Volt = 91,
    Watt = 92,
    WattHour = 93,
    Weber = 94,
    /// <summary>
    /// Last member; a unit appended after it would take 96 and leave existing numbers unchanged.
    /// </summary>
    Week = 95
}
