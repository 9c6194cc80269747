namespace NorleZo.Fiscalisation.Signing.Jcs
{
    /// <summary>
    /// A JSON document signed over its JCS canonical form (RFC 8785) without the signature field.
    /// </summary>
    public interface IJsonSigned
    {
        string Signature { get; set; }
    }
}
