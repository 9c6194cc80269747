/*
 * Reports whether a directory tree holds no files: it checks the directory's own files first, then
 * recurses depth-first into each subdirectory and stops at the first file found anywhere.
 */
using System;
using System.IO;
using System.Linq;

namespace NorleZo.Common.IO
{
    public static class DirectoryFileHelper
    {
        /// <summary>
        /// Checks if a directory or its sub directories contain any file.
        /// </summary>
        public static bool DirectoryHasNoFiles(String path)
        {
            // A blank path or a directory that does not exist counts as having no files instead of
            // throwing.
            if (string.IsNullOrWhiteSpace(path))
            {
                return true;
            }
            
            if (!Directory.Exists(path))
            {
                return true;
            }

            if (Directory.EnumerateFiles(path).Any())
            {
                return false;
            }

            foreach (String item in Directory.EnumerateDirectories(path))
            {
                bool isEmpty = DirectoryHasNoFiles(item);
                if (!isEmpty)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
