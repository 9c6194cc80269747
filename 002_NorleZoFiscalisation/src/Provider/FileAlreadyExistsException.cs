using System;
using System.IO;

namespace NorleZo.Fiscalisation.Provider
{
    /// <summary>
    /// A file that must not be overwritten exists already. Mapped to 409 Conflict by ExceptionStatusCodeMapper.
    /// </summary>
    public class FileAlreadyExistsException : IOException
    {
        public FileAlreadyExistsException(string fileName)
            : this(fileName, $"File '{fileName}' already exists.")
        {
        }

        public FileAlreadyExistsException(string fileName, string message)
            : base(message)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
