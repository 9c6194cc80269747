using System;

namespace NorleZo.Common.Exceptions
{
    /// <summary>
    /// Thrown when the object search for are already existing.
    /// </summary>
    public class AlreadyExistsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlreadyExistsException"/> class.
        /// </summary>
        public AlreadyExistsException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlreadyExistsException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AlreadyExistsException(string message):base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlreadyExistsException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception; if the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public AlreadyExistsException(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
