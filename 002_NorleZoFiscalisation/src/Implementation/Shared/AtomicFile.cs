/*
 * Writes text to a file by first writing a sibling path + ".tmp" and then swapping it in with
 * File.Replace, or with File.Move when no target exists yet, creating the directory if needed.
 */
namespace NorleZo.Fiscalisation.Implementation.Shared;

using System;
using System.IO;
using System.Threading;

internal static class AtomicFile
{
	private const int ReplaceAttempts = 5;
	private const int ReplaceBackoffMilliseconds = 20;

	internal static void WriteAllText(string path, string payload)
	{
		if (string.IsNullOrEmpty(path))
		{
			throw new ArgumentNullException(nameof(path));
		}

		var directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}

		var tempPath = path + ".tmp";
		File.WriteAllText(tempPath, payload);

		var attempt = 1;
		do
		{
			try
			{
				if (File.Exists(path))
				{
					File.Replace(tempPath, path, null);
				}
				else
				{
					File.Move(tempPath, path);
				}

				return;
			}
			catch (IOException) when (attempt < ReplaceAttempts)
			{
				// IOExceptions are retried after 20, 40, 60 and 80 ms, and a fifth failure
				// propagates to the caller.
				Thread.Sleep(ReplaceBackoffMilliseconds * attempt);
			}
			finally
			{
				attempt++;
			}
		}
		while (attempt <= ReplaceAttempts);
	}
}
