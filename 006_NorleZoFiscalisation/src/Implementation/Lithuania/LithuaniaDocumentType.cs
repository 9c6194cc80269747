/*
 * Lithuanian document types numbered 0 to 11 in order, with notImplemented last at 12.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public enum LithuaniaDocumentType
    {
        receipt = 0,
        fiscalDay = 1,
        nonFiscalDocument = 2,
        nonFiscalCollectionDocument = 3,
        nonFiscalPIMaintenanceDocument = 4,
        nonFiscalCancelationDocument = 5,
        nonFiscalTaxChangeDocument = 6,
        nonFiscalTechnicalRefuelingDocument = 7,
        preOrderDocument = 8,
        nonFiscalReturnDocument = 9,
        nonFiscalFinancialDocument = 10,
        gasStationOperationViolationDocument = 11,

        /// <summary>
        /// Explicit value; a new type inserted at 12 would collide with this one.
        /// </summary>
        notImplemented = 12
    }
}
