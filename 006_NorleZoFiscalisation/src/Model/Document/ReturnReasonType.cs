namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Gaps group the reasons: 0 to 2 for internal reasons, 10 to 13 for customer reasons, 20 for
/// technical reasons.
/// </summary>
public enum ReturnReasonType
{
    UserMistake = 0,
    MasterDataWrong = 1,
    ItemNotInStock = 2,

    CustomerComplaint = 10,
    CustomerReturn = 11,
    CustomerDiscount = 12,
    CustomerDataWrong = 13,

    TechnicalMysteryShopping = 20
}
