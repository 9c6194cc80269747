namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// Every address part is a string, including Number and Postal, so leading zeros in a postal code
/// survive serialization.
/// </summary>
public class ImpactAddress
{
    /// <summary>
    /// City of the address.
    /// </summary>
    public string City { get; set; }

    /// <summary>
    /// Street of the address.
    /// </summary>
    public string Street { get; set; }

    /// <summary>
    /// Number of the address.
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// Postal of the address.
    /// </summary>
    public string Postal { get; set; }

    /// <summary>
    /// Country of the address.
    /// </summary>
    public string CountryCode { get; set; }
}
