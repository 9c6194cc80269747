/*
 * Severity of a validation finding: error, warning or information, values 0 to 2.
 */
namespace NorleZo.Common.Validation
{
    public enum ErrorLevel
    {
        Error,
        Warning,
        Information
    }

}
