/*
 * Return reasons; the first three take implicit values 0, 1 and 2, the customer reasons 10 to 13,
 * and TechnicalMysteryShopping 20.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    // ReSharper disable once InconsistentNaming
    public enum ReturnReasonType
    {
        UserMistake,
        MasterDataWrong,
        ItemNotInStock,
        CustomerComplaint = 10,
        CustomerReturn = 11,
        CustomerDiscount = 12,
        CustomerDataWrong = 13,
        TechnicalMysteryShopping = 20
    }
}
