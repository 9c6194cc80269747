namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    /// <summary>
    /// Kind of document the security module signs and i.EKA receives.
    /// </summary>
    public enum IekaDocumentType
    {
        FiscalDocument = 1,
        NonFiscalDocument = 2,
        ZReport = 3,
    }

    /// <summary>
    /// Which non-fiscal document class a stored i.EKA document's Item holds (read back in
    /// AuthorityCommunicationLithuaniaImplementation).
    /// </summary>
    public enum IEkaItemType
    {
        NonFiscalDocument,
        NonFiscalCollectionDocument,
        NonFiscalCancelationDocument,
        PreOrderDocument,
        NonFiscalReturnDocument,
        NonFiscalFinancialDocument,

        /// <summary>A returned receipt: built as NonFiscalReturnDocument (_getIekaNonFiscalForReceipt).</summary>
        NonFiscalReceipt = NonFiscalReturnDocument,

        /// <summary>A cancelled receipt: built as NonFiscalCancelationDocument (_getIekaNonFiscalForReceipt).</summary>
        NonFiscalReceiptCancellation = NonFiscalCancelationDocument,
    }
}
