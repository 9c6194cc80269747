namespace NorleZo.Fiscalisation.Signing
{
    /// <summary>
    /// Signs data with a certificate's private key and verifies the signatures.
    /// </summary>
    public interface ISignatureInterface : ISignatureVerifyInterface
    {
        string SignData(byte[] data, bool useBase64Encoding = false, string signerAlgorithm = null);

        string SignData(string data, bool useBase64Encoding = false, string signerAlgorithm = null);
    }
}
