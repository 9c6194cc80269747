namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Indicates the gravity of the problem.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Error is the default value.
        /// </summary>
        Error = 0,
        Warning = 1,
        Information = 2
    }
}
