/*
 * Describes supported hardware by caption, hardware type, target platforms and version, and
 * ToString joins them into one line.
 */
using System;
using System.Collections.Generic;


namespace NorleZo.Fiscalisation.Model
{
  public class SupportedHardware
  {
    public string Caption { get; set; }

    public SupportedHardwareType HardwareType { get; set; }

    public List<PlatformType> Platform { get; set; } = new List<PlatformType>();

    public Version Version { get; set; }

    public override string ToString()
    {
      List<string> stringList = new List<string>();
      // Platform starts as an empty list but can be set to null; in either case the platform part
      // prints empty.
      if (this.Platform != null)
      {
        foreach (PlatformType platformType in this.Platform)
          stringList.Add(platformType.ToString());
      }
      return $"{this.Caption} - HardwareType: {this.HardwareType}; Platform: {string.Join(", ", stringList.ToArray())}; Version: {this.Version}";
    }
  }
}
