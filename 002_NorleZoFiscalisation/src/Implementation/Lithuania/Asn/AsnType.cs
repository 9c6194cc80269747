namespace NorleZo.Fiscalisation.Implementation.Lithuania.Asn
{
    /// <summary>
    /// ASN.1 type of a member written by AsnObjectWriter (values are the universal tag numbers).
    /// </summary>
    public enum AsnType
    {
        Integer = 2,
        OctetString = 4,
    }
}
