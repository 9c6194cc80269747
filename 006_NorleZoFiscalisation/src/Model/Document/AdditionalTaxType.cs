using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// No JsonConverter attribute is applied here, so the EnumMember texts only matter to serializers
/// that read them. Gaps at 7 to 9 and 12 to 98 separate the groups.
/// </summary>
public enum AdditionalTaxType
{
    [EnumMember(Value = "[0] = Alcohol")]
    Alcohol = 0,
    [EnumMember(Value = "[1] = Tobacco")]
    Tobacco = 1,
    [EnumMember(Value = "[2] = MotorVehicle")]
    MotorVehicle = 2,
    [EnumMember(Value = "[3] = Gasoline")]
    Gasoline = 3,
    [EnumMember(Value = "[4] = EnergySources")]
    EnergySources = 4,
    [EnumMember(Value = "[5] = Electricity")]
    Electricity = 5,
    [EnumMember(Value = "[6] = LuxuryGoods")]
    LuxuryGoods = 6,
    [EnumMember(Value = "[10] = SpecialConsumptionTaxes")]
    SpecialConsumptionTaxes = 10,
    [EnumMember(Value = "[11] = OtherTaxesParafiscalCharges")]
    OtherTaxesParafiscalCharges = 11,
    /// <summary>
    /// The catch-all uses 99 so that codes below it stay free for specific tax kinds.
    /// </summary>
    [EnumMember(Value = "[99] = Other")]
    Other = 99,
    CarbonDioxideEmission = 100, // used by Portugal
    AlcoholProductionType = 101, // used by Portugal
    AlcoholContent = 102, // used by Portugal
    RestaurantConsumption = 103, // used by Portugal
    FuelOilContent = 104, // used by Portugal
    Isp = 105, // used by Portugal
    WasteTax = 106, // used by Portugal
    PaidBags = 107, // used by Portugal
}
