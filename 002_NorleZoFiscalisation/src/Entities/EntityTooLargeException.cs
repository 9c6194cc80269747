/*
 * Exception for content that exceeds a size limit; ExceptionStatusCodeMapper answers it with 413
 * Request Entity Too Large.
 */
using System;

namespace NorleZo.Fiscalisation.Entities;

public class EntityTooLargeException : Exception
{
    public EntityTooLargeException()
    {
    }

    public EntityTooLargeException(string message)
        : base(message)
    {
    }

    public EntityTooLargeException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
