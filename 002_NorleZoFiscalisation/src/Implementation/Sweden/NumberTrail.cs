/*
 * Keeps the file-backed chain of integer document numbers, where each record must carry a
 * signature but no algorithm, with the base class's URL encoding switched on.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Sweden;

public class NumberTrail : DataStorage<IntegerStorageRecord>
{
    public NumberTrail(IStreamProvider streamProvider, ILogger logger) : base(streamProvider, logger) { }

    public override bool AlgorithmMandatory => false;
    public override bool SignatureMandatory => true;
    public override bool UrlEncode => true;
}
