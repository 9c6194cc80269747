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

    TechnicalMysteryShopping = 20,
    ItemDamagedWhilstTransfer = 21, // used by Hungary
    ItemIncompatible = 22, // used by Hungary
    ItemIsWrong = 23, // used by Hungary
    ItemReceivedDamaged = 24, // used by Hungary
    ItemReceivedFaulty = 25, // used by Hungary
    ItemRejected = 26, // used by Hungary
    ItemWithParameterSetNotAvailable = 27, // used by Hungary
    PriceDispute = 28, // used by Hungary
}
