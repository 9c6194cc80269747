using System;

using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model.Receipts;

/// <summary>
/// Receipt metadata record; every reference and array property is unset until assigned, so
/// consumers should expect null for any of them.
/// </summary>
public class ReceiptMetaData
{
    public DocumentType DocumentType
    {
        get;
        set;
    }
    public string NorleZoReceiptId
    {
        get;
        set;
    }
    /// <summary>
    /// Nullable, so an absent value stays distinguishable from zero.
    /// </summary>
    public int? CustomDocumentType
    {
        get;
        set;
    }
    /// <summary>
    /// Null when no document identifier has been assigned; compare with CancelledDocumentGuid,
    /// which refers to another document.
    /// </summary>
    public Guid? DocumentGuid
    {
        get;
        set;
    }
    public string DocumentNumber
    {
        get;
        set;
    }
    public string DocumentId
    {
        get;
        set;
    }
    public DateTimeOffset BookDate
    {
        get;
        set;
    }
    public decimal Amount
    {
        get;
        set;
    }
    public Partner Partner
    {
        get;
        set;
    }
    /// <summary>
    /// May be null or empty; no length or content rule is enforced here.
    /// </summary>
    public User[] Users
    {
        get;
        set;
    }
    public string ProcessId
    {
        get;
        set;
    }

    /// <summary>
    /// The identifier of the document that has been cancelled by the
    /// current document.
    /// </summary>
    public Guid? CancelledDocumentGuid
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the item identifier array.
    /// </summary>
    /// <value>
    /// The item identifier array.
    /// </value>
    public string[] ItemIdArray
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the item code array.
    /// </summary>
    /// <value>
    /// The item code array.
    /// </value>
    public string[] ItemCodeArray
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the payment card number masked array.
    /// </summary>
    /// <value>
    /// The payment card number masked array.
    /// </value>
    public string[] PaymentCardNumberMaskedArray
    {
        get;
        set;
    }
}
