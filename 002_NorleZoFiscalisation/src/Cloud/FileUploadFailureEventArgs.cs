/*
 * Describes a failed file upload; only DeleteFile can be set outside the assembly.
 */
using System;

namespace NorleZo.Fiscalisation.Cloud
{
	public class FileUploadFailureEventArgs
	{
		public Guid ClientId { get; internal set; }
		public string FilenamePath { get; internal set; }
		public bool DeleteFile { get; set; }
		public Exception Exception { get; internal set; }
	}
}
