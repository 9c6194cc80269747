namespace NorleZo.Fiscalisation.Signing
{
    /// <summary>
    /// Encoding of <see cref="Certificate.CertificatePfx"/>.
    /// </summary>
    public enum CertificateFormat
    {
        PFX
    }
}
