/*
 * Base type for control unit driver descriptions, with their parameters and driver; GetDriverInfos
 * lists its subclasses through ReflectiveEnumerator.
 */
using System.Collections.Generic;
using NorleZo.Common.Reflection;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit
{
    public abstract class ControlUnitDriverInfo
    {
        public abstract List<ParameterInfo> Parameters { get; }

        public abstract ControlUnitDriver ControlUnitDriver { get; }

        public static IEnumerable<ControlUnitDriverInfo> GetDriverInfos()
        {
			return ReflectiveEnumerator.EnumerateAbstractSubclass<ControlUnitDriverInfo>();
        }
    }
}
