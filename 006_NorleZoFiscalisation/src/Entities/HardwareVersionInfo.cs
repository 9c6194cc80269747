using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Entities
{
    /// <summary>
    /// Contains information about hardware compatibility.
    /// </summary>
    public class HardwareVersionInfo
    {
        /// <summary>
        /// The hardware device specific identifier, such as a serial number.
        /// </summary>
        public string ModelIdentifier { get; set; }

        /// <summary>
        /// The supported platform types used for version checks.
        /// </summary>
        // has to be a list instead of a hash set, otherwise, json serialisation fails.
        public List<PlatformType> SupportedPlatformTypes { get; set; } = new List<PlatformType>();

        /// <summary>
        /// The supported firmware versions. If empty, all versions will be supported.
        /// </summary>
        public List<string> SupportedFirmwareVersions { get; set; } = new List<string>();

        /// <summary>
        /// If true, no further version checks will be performed.
        /// Used e.g. by client hardware which does not provide hardware identification.
        /// If not set, defaults to true so that old binaries are least likely to break on deserialization. If set to false and deserialized by an old binary, 
        /// the version check would e.g. be skipped for clients with hardware. On the other hand, if set to true and the check should be skipped, hardware 
        /// without identification might receive firmware update images if performed with binaries which don't set this flag.
        /// </summary>
        public bool NoVersionCheck { get; set; } = true;
    }
}
