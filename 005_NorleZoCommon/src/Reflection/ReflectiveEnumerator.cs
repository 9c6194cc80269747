using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Common.Reflection
{
    /// <summary>
    /// Finds the classes that derive from a base class by reflection.
    /// </summary>
    public static class ReflectiveEnumerator
    {
        /// <summary>
        /// One new instance (parameterless constructor) of every concrete class in the base class's
        /// assembly that derives from TBase.
        /// </summary>
        public static IEnumerable<TBase> EnumerateAbstractSubclass<TBase>() where TBase : class
        {
            return typeof(TBase).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(TBase)))
                .Select(t => (TBase)Activator.CreateInstance(t))
                .ToList();
        }
    }
}
