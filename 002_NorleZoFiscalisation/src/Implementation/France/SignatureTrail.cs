/*
 * Stores string records through the shared storage base, set up so that a signature is required,
 * an algorithm is not, and values are URL-encoded.
 */
namespace NorleZo.Fiscalisation.Implementation.France;
using Microsoft.Extensions.Logging;
using Storage;

public class SignatureTrail : DataStorage<StringStorageRecord>
{
    public SignatureTrail(IStreamProvider streamProvider, ILogger logger)
      : base(streamProvider, logger)
    {
    }

    public override bool AlgorithmMandatory => false;

    public override bool SignatureMandatory => true;

    public override bool UrlEncode => true;
}
