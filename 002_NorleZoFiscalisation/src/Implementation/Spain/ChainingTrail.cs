/*
 * Spanish chaining trail built on DataStorage of ChainingTrailRecord. It marks the algorithm and
 * signature as not mandatory and turns on the base class's UrlEncode option.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Mapper.Interface;
using NorleZo.Fiscalisation.Mapper.Spain;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public class ChainingTrail : DataStorage<ChainingTrailRecord>, IChainingTrailSpain
    {
        public ChainingTrail(IStreamProvider streamProvider, ILogger logger) : base(streamProvider, logger)
        {
        }

        public override bool AlgorithmMandatory => false;

        public override bool SignatureMandatory => false;

        public override bool UrlEncode => true;

        public ChainingTrailRecord FetchLast()
        {
            // Forwards to the base class's FetchLast with 0; this overload and Push give the
            // interface members a direct implementation.
            return FetchLast(0);
        }

        public void Push(ChainingTrailRecord newRecord)
        {
            base.Push(newRecord);
        }
    }
}
