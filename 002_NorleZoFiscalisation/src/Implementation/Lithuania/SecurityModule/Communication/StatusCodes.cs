namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication
{
    // Status fields of a security-module reply (StatusData, GetStatusAnswerData); the numbers are
    // those the security-module stand-in sends.

    public enum CashRegisterStatusCode : byte
    {
        NotRegistered = 0,
        Registered = 1,
    }

    public enum GeneralStatusCode : ushort
    {
    }

    public enum MemoryStatusCode : byte
    {
    }
}
