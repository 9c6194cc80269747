using System.IO;
using System.Runtime.Serialization;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Client
{
    /// <summary>
    /// A class to encapsulate the properties of a file sent in multipart/form-data
    /// </summary>
    public class FileParameter
    {
        /// <summary>
        /// Gets or sets the name of the file
        /// </summary>
        public string Name { get; set; } = "no_name_provided";
        /// <summary>
        /// Gets or sets the content type of the file
        /// </summary>
        public string ContentType { get; set; } = "application/octet-stream";
        /// <summary>
        /// Gets or sets the content of the file
        /// </summary>
        public Stream Content { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileParameter" /> class.
        /// </summary>
        /// <param name="content">Content of the file</param>
        public FileParameter(Stream content)
        {
            // Only a FileStream knows its file name; any other stream keeps the "no_name_provided"
            // default.
            if (content is FileStream fs)
            {
                Name = fs.Name;
            }
            // The stream is kept as given, not opened, read or disposed here, so the caller owns
            // its lifetime and position.
            Content = content;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileParameter" /> class.
        /// </summary>
        /// <param name="filename">Name of the file</param>
        /// <param name="content">Content of the file</param>
        public FileParameter(string filename, Stream content)
        {
            Name = filename;
            Content = content;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileParameter" /> class.
        /// </summary>
        /// <param name="filename">Name of the file</param>
        /// <param name="content">Content of the file</param>
        /// <param name="contentType">Content type of the file</param>
        public FileParameter(string filename, string contentType, Stream content)
        {
            // ContentType is overwritten even with null; only the other constructors keep the
            // octet-stream default.
            Name = filename;
            ContentType = contentType;
            Content = content;

        }

        /// <summary>
        /// Converts a stream into a FileParameter instance.
        /// </summary>
        /// <param name="s">Stream</param>
        public static implicit operator FileParameter(Stream s)
        {
            // Lets a raw Stream be passed wherever a FileParameter is expected, taking the file
            // name rule of the single-argument constructor.
            return new FileParameter(s);
        }
    }

    /// <summary>
    /// A configured formatter to be used when serializing and deserializing JSON.
    /// </summary>
    public class OpenAPIDateConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenAPIDateConverter" /> class.
        /// </summary>
        public OpenAPIDateConverter()
        {
            // Specify the DateTimeFormat for date type of `yyyy-MM-dd`.
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
