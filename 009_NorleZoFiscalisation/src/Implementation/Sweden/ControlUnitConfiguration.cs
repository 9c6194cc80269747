/*
 * Names the control-unit driver and holds its parameters. The parameter list starts empty rather
 * than null, so callers can add to it without a null check.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    public class ControlUnitConfiguration
    {
        public ControlUnitDriver ControlUnitDriver { get; set; }

        public virtual List<ConfigurationParameter> ControlUnitParameter { get; set; } = new List<ConfigurationParameter>();
    }
}
