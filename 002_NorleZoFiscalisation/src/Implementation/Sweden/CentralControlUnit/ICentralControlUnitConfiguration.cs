namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;

/// <summary>
/// A control unit that describes the configuration parameters of its driver.
/// </summary>
public interface ICentralControlUnitConfiguration<TDriverInfo> where TDriverInfo : ControlUnitDriverInfo
{
}
