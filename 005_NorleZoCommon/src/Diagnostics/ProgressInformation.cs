/*
 * Keeps a process-wide, thread-safe map from label to integer progress that is set, read and
 * removed by label; -1 stands for an empty or unknown label.
 */
using System.Collections.Concurrent;

namespace NorleZo.Common.Diagnostics
{
	public static class ProgressInformation
	{
		#region Fields

		static readonly ConcurrentDictionary<string, int> ProgressInformationDictionary = new ConcurrentDictionary<string, int>();

		#endregion Fields

		#region Methods

		public static void SetProgressInformation(string label, int progress)
		{
			if (string.IsNullOrEmpty(label)) { return; }

			//Check if progress information exists with the same label, if so update it
			if (ProgressInformationDictionary.TryGetValue(label, out var oldProgressData))
			{
				// TryUpdate compares against the value just read, so the write lands only if no
				// other thread changed that value in the meantime.
				ProgressInformationDictionary.TryUpdate(label, progress, oldProgressData);
				return;
			}

			ProgressInformationDictionary.TryAdd(label, progress);
		}

		public static void RemoveProgressInformation(string label)
		{
			if (string.IsNullOrEmpty(label)) { return; }

			if (ProgressInformationDictionary.ContainsKey(label))
			{
				ProgressInformationDictionary.TryRemove(label, out _);
			}
		}

		public static int GetProgress(string label)
		{
			if (string.IsNullOrEmpty(label)) { return -1; }

			if (ProgressInformationDictionary.TryGetValue(label, out var progress))
			{
				return progress;
			}
			return -1;
		}

		public static IEnumerable<string> GetProgressLables()
		{
			// The Keys collection is taken when this is called, so labels added afterwards are not
			// included.
			return ProgressInformationDictionary.Keys;
		}

		#endregion Methods
	}
}
