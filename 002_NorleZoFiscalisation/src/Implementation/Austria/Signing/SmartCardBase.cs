/*
 * Abstract base for smart-card signers that adds nothing beyond the shared signing flow and
 * logger.
 */
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public abstract class SmartCardBase : SignBase
    {
        public SmartCardBase(ILogger logger) : base(logger)
        {
        }
    }
}
