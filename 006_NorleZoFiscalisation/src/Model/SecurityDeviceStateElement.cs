/*
 * Pairs a security device identifier with its state; ToString prints both as "ID: …, state: …".
 */
namespace NorleZo.Fiscalisation.Model
{
  public class SecurityDeviceStateElement
  {
    public string SecurityDeviceIdentifier { get; set; }

    public SecurityDeviceState State { get; set; }

    public override string ToString()
    {
      return $"ID: {this.SecurityDeviceIdentifier}, state: {this.State}";
    }
  }
}
