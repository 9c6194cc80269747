/*
 * Carries the path, outcome reason and optional new name describing a fiscal file move; the cloud
 * storage's MoveFiscalFile reads only the reason.
 */
using static NorleZo.Fiscalisation.Implementation.Shared.Communication.CommunicationStorage;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	public class FileMoveInfo
	{
		public string FullFilePath { get; set; }

		public FileMoveReason FileMoveReason { get; set; }

		public string NewFileName { get; set; }

		public FileMoveInfo(string fullFilePath, FileMoveReason fileMoveReason, string newFileName = "")
		{
			FullFilePath = fullFilePath;
			FileMoveReason = fileMoveReason;
			NewFileName = newFileName;
		}
	}
}
