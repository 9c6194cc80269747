/*
 * Pairs a SignDeviceDriver value with a list of ParameterInfo entries in one settable holder.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria;

public class SignDeviceDriverInfo
{
    public SignDeviceDriver SignDeviceDriver { get; set; }
    public List<ParameterInfo> Parameters { get; set; }
}
