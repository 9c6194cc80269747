using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Cloud
{
	public class CloudMessage
	{
		/// <summary>
		/// name of Message: Client was initialized successfully.
		/// </summary>
		public const string ClientInitializationCompleted = "ClientInitializationCompletedMessage";

		/// <summary>
		/// Identifies the message kind, as in ClientInitializationCompleted.
		/// </summary>
		public string MessageTypeName { get; set; }
		/// <summary>
		/// Starts as an empty list so that callers can add items without first checking for null.
		/// </summary>
		public List<string> Parameter { get; set; } = new List<string>();
	}
}
