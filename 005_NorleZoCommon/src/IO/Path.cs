/*
 * Resolves directories relative to the running assembly and picks files from a directory.
 * GetLastFilename sorts full paths in descending string order and returns the entry at index
 * skipEntries. For example, with a.log, b.log and c.log, skipEntries 0 gives c.log and 1 gives
 * b.log. GetFiles returns a lazy enumeration, so the directory is only read when the caller
 * iterates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NorleZo.Common.IO
{
    public class Path
    {
        /// <summary>
        /// Gets the current assembly directory.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return System.IO.Path.GetDirectoryName(path);
            }
        }


        /// <summary>
        /// Gets the current assembly directory by removing three last entries ("bin/Debug/netcoreapp3.0").
        /// </summary>
        public static string ProjectDirectory
        {
            get
            {
                // Each GetParent call goes up one level, so C:\App\bin\Debug\net6.0 becomes
                // C:\App.
                return Directory.GetParent(Directory.GetParent(Directory.GetParent(AssemblyDirectory).ToString()).ToString()).ToString();
            }
        }

        /// <summary>
        /// Gets the last file name.
        /// </summary>
        public static string GetLastFilename(string path, string searchPattern = null, int skipEntries = 0)
        {

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Directory '" + path + "' not found.");
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            if (string.IsNullOrEmpty(searchPattern))
            {

                var result = directoryInfo.EnumerateFiles()
                    .Select(s => s.FullName)
                    .OrderByDescending(o => o);

                if (result == null)
                {
                    return null;
                }

                // If skipEntries is at least the number of files, FirstOrDefault returns null.
                return result.Skip(skipEntries).FirstOrDefault();
            }

            // The search pattern is applied by the file system before sorting, so only matching
            // names are ranked.
            return directoryInfo.EnumerateFiles(searchPattern)
                .Select(s => s.FullName)
                .OrderByDescending(o => o)
                .Skip(skipEntries)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets a collection of files from the given directory path.
        /// </summary>
        public static IEnumerable<FileInfo> GetFiles(string path, string searchPattern = null)
        {

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Directory '" + path + "' not found.");
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            // A null or empty pattern means every file in the top directory, without
            // subdirectories.
            if (string.IsNullOrEmpty(searchPattern))
            {
                return directoryInfo.EnumerateFiles();
            }

            return directoryInfo.EnumerateFiles(searchPattern);
        }
    }
}
