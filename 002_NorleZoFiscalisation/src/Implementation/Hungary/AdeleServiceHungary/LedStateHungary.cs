namespace NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;

/// <summary>
/// The LED state the Adele box reports (GetLedState), as the management API returns it.
/// </summary>
public class LedStateHungary
{
    public LedStateHungary(GetLedStateResponse response)
    {
        LedState = response.@return.LedState;
    }

    public string LedState { get; set; }
}
