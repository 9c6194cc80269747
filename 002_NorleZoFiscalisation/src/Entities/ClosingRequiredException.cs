/*
 * Exception that signals a closing must happen first; ExceptionStatusCodeMapper turns it into a
 * 400 Bad Request response.
 */
using System;

namespace NorleZo.Fiscalisation.Entities;

public class ClosingRequiredException : Exception
{
    public ClosingRequiredException()
    {
    }

    public ClosingRequiredException(string message)
        : base(message)
    {
    }

    public ClosingRequiredException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
