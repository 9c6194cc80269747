/*
 * Kinds of terminal, numbered 1 to 9, so a default value of 0 names none.
 */
namespace NorleZo.Fiscalisation
{
    public enum TerminalType
    {
        ComputerAssistedCashRegisterSystems = 1,
        TabletAppCashRegisterSystems = 2,
        ElectronicCashRegisters = 3,
        TaxiMeters = 4,
        DistanceMeters = 5,
        SelfCheckout = 6,
        VendingMachine = 7,
        ChargingStation = 8,
        FuelStation = 9
    }
}
