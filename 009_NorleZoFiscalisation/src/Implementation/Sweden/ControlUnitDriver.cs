/*
 * Swedish control unit drivers; the only member has implicit value 0, matching its label.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    [DataContract]
    public enum ControlUnitDriver
    {
        [EnumMember(Value = "[0] = " + nameof(AxenaCentralControlUnit))]
        AxenaCentralControlUnit
    }
}
