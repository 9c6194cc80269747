namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    /// <summary>
    /// Whether data is extracted per day or per month.
    /// </summary>
    public enum SaftDataExtractionTypesEnum
    {
        Undefined,
        Daily,
        Monthly
    }

    /// <summary>
    /// How the documents are split into files: by date (a file per day or month) or by closing.
    /// </summary>
    public enum SaftWorkflowManagerTypesEnum
    {
        ByDate_Daily,
        ByDate_Monthly,
        ByClosingIdentifier_ExportPerClose,
        ByClosingIdentifier_NoExportPerClose
    }

    /// <summary>
    /// The file format a stream generator writes.
    /// </summary>
    public enum SaftWriterTypesEnum
    {
        Xml,
        XmlZip
    }

    /// <summary>
    /// Kinds of amounts a report element sums up.
    /// </summary>
    public enum SaftReportElementTypesEnum
    {
        OpeningBalance,
        DeliveryNote,
        Return,
        Discount,
        Proforma,
        Cancellation,
        DepositOnEmpties,
        Tip,
        Tips,
        TipsWaiter,
        CompanyTip,
        Training
    }

    public enum SaftReportTypesEnum
    {
        XReport,
        ZReport
    }

    public enum SaftReferenceType
    {
        Cancellation,
        Predecessor,
        Reprint,
        GenericReference // used by Portugal
    }

    public enum SaftCustomerTypesEnum
    {
        Customer,
        Supplier
    }
}
