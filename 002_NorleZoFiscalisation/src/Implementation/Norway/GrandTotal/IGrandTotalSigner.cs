namespace NorleZo.Fiscalisation.Implementation.Norway.GrandTotal
{
    /// <summary>
    /// Signs a grand-total payload and verifies a stored signature over it.
    /// </summary>
    public interface IGrandTotalSigner
    {
        string Sign(string payload);

        bool Verify(string payload, string signature);
    }
}
