using System;

namespace NorleZo.Fiscalisation.Cloud
{
	/// <summary>
	/// exception class to transport data about a file that cound not be uploaded
	/// </summary>
	public class FileException
	{
		/// <summary>
		/// the client id
		/// </summary>
		public Guid ClientId { get; internal set; }
		/// <summary>
		/// the raw filename
		/// </summary>
		public string FilenamePath { get; internal set; }
		/// <summary>
		/// exception that occurred
		/// </summary>
		public Exception Exception { get; internal set; }
		/// <summary>
		/// date of failure (UTC date
		/// </summary>
		public DateTime UtcDate { get; set; }
	}
}
