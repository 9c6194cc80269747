namespace NorleZo.Fiscalisation.Model;

// ReSharper disable once InconsistentNaming
public enum SupportedHardwareType
{
    /// <summary>
    /// This is the only member, so it is also the default value.
    /// </summary>
    SecurityUsbStick
}
