namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;

/// <summary>
/// A control unit that registers fiscal documents and answers with their signature.
/// </summary>
public interface ICentralControlUnit
{
    CentralControlUnitResponse GetResponse(CentralControlUnitRequest request);

    bool IsOnline(string organizationId);
}
