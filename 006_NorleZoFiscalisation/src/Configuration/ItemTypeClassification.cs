/*
 * Enumerates categories for classifying sales posting types, such as beverages, tobacco and fuels.
 * Each member's EnumMember text pairs its number in brackets with its name, for example "[12] =
 * DieselFuel" for 12. The enum itself carries no JSON or type converter attribute, so that text is
 * used only where a serializer or converter reads EnumMember values.
 */
#nullable disable
using NorleZo.Fiscalisation.Entities;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Used for mandatory posting type classification (category)
    /// </summary>
    public enum ItemTypeClassification
    {
        /// <summary>
        /// Numbers are explicit and have gaps (1, 5, then 10 to 25); the bracketed number in each
        /// EnumMember text must match its member's value.
        /// </summary>
        [EnumMember(Value = "[1] = AlcoholicBeverage")]
        AlcoholicBeverage = 1,

        [EnumMember(Value = "[5] = TobaccoProducts")]
        TobaccoProducts = 5,

        [EnumMember(Value = "[10] = Petrol")]
        Petrol = 10,

        [EnumMember(Value = "[11] = AutomotiveEthanolFuel")]
        AutomotiveEthanolFuel = 11,

        [EnumMember(Value = "[12] = DieselFuel")]
        DieselFuel = 12,

        [EnumMember(Value = "[13] = FattyAcidMethylEster")]
        FattyAcidMethylEster = 13,

        [EnumMember(Value = "[14] = DesignatedDieselFuelForAgriculturalAndFisheryUse")]
        DesignatedDieselFuelForAgriculturalAndFisheryUse = 14,

        [EnumMember(Value = "[15] = NaturalGasForTransport")]
        NaturalGasForTransport = 15,

        [EnumMember(Value = "[16] = LiquefiedPetroleumGasForTransport")]
        LiquefiedPetroleumGasForTransport = 16,

        [EnumMember(Value = "[17] = FuelForTransportNotElsewhereClassified")]
        FuelForTransportNotElsewhereClassified = 17,
        /// <summary>
        /// A new member needs a number not yet used; 26 is the next after the highest one here.
        /// </summary>
        [EnumMember(Value = "[18] = AgriculturalDieselFuel")]
        AgriculturalDieselFuel = 18, // used by Lithuania
        [EnumMember(Value = "[19] = AviationGasoline")]
        AviationGasoline = 19, // used by Lithuania
        [EnumMember(Value = "[20] = CigarettesAndTabacComposition")]
        CigarettesAndTabacComposition = 20, // used by Lithuania
        [EnumMember(Value = "[21] = CivilAviationFuel")]
        CivilAviationFuel = 21, // used by Lithuania
        [EnumMember(Value = "[22] = CivilAviationMilitaryFuel")]
        CivilAviationMilitaryFuel = 22, // used by Lithuania
        [EnumMember(Value = "[23] = HeatingFuel")]
        HeatingFuel = 23, // used by Lithuania
        [EnumMember(Value = "[24] = LPG")]
        LPG = 24, // used by Lithuania
        [EnumMember(Value = "[25] = Lottery")]
        Lottery = 25, // used by Lithuania
    }
}
#nullable restore
