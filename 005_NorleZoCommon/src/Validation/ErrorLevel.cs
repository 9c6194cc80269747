/*
 * Defines three severity levels; Error is zero and so is the default.
 */
namespace NorleZo.Common.Validation
{
	public enum ErrorLevel
	{
		Error = 0x00,
		Warning = 0x01,
		Information = 0x02
	}
}
