/*
 * Holds one signing device's driver and its parameter list, which starts empty rather than null so
 * callers can add to it directly.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// SmartCard configuration
    /// </summary>
    public class SignDeviceConfiguration
    {
        public SignDeviceDriver SignDeviceDriver { get; set; }
        public virtual List<Parameter> SignDeviceParameter { get; set; } = new List<Parameter>();
    }
}
