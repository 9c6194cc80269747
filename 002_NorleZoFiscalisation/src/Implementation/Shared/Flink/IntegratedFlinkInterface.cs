/*
 * Declares an empty class with a do-nothing constructor and no members.
 */
using System.IO.Ports;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public class IntegratedFlinkInterface
    {
        public IntegratedFlinkInterface()
        {
        }
    }
}
