/*
 * Bool extension whose Xor returns true when any other value differs from the receiver, and the
 * receiver itself when there are none.
 */
using System.Linq;

namespace NorleZo.Common
{
    public static class BooleanExtension
    {
        public static bool Xor(this bool element, params bool[] others)
        {
            if (others == null) return element;
            if (others.Length == 0) return element;

            return element ? others.Any(a => !a) : others.Any(a => a);
        }
    }
}
