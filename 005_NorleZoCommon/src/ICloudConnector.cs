/*
 * Declares one generic Post call that returns a typed result.
 */
namespace NorleZo.Common
{
	public interface ICloudConnector
	{
		#region Methods

		TReturnType Post<TReturnType>(string url, object? body = null);

		#endregion Methods
	}
}
