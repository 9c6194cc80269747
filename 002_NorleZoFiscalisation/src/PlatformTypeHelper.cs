using System;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// The platform the service runs on; the Lithuanian module matches it against the supported-hardware list of its country properties.
    /// </summary>
    public static class PlatformTypeHelper
    {
        public static PlatformType GetCurrentPlatformType()
        {
            if (OperatingSystem.IsWindows()) return PlatformType.Windows;
            if (OperatingSystem.IsAndroid()) return PlatformType.Android;
            if (OperatingSystem.IsIOS()) return PlatformType.Ios;
            if (OperatingSystem.IsLinux()) return PlatformType.Linux;
            return PlatformType.Undefined;
        }
    }
}
