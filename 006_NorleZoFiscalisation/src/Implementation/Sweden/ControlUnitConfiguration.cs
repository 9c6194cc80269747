/*
 * Pairs a control unit driver with its named configuration parameters; the parameter list starts
 * empty rather than null.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Cloud.Shared;

namespace NorleZo.Fiscalisation.Implementation.Sweden;

public class ControlUnitConfiguration
{
    public ControlUnitDriver ControlUnitDriver { get; set; }

    public virtual List<ConfigurationParameter> ControlUnitParameter { get; set; } = new();
}
