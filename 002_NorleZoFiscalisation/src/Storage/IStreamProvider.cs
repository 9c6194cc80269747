using System.IO;

namespace NorleZo.Fiscalisation.Storage
{
    /// <summary>
    /// Source of the read and write streams behind a data storage (a file or memory).
    /// </summary>
    public interface IStreamProvider
    {
        Stream GetReadStream();

        Stream GetWriteStream();

        string ReadAllText();

        void WriteAllText(string text);
    }
}
