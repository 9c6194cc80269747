/*
 * Exception for a failed link to the cloud dependency; ExceptionStatusCodeMapper answers it with a
 * 424 Failed Dependency status.
 */
using System;

namespace NorleZo.Fiscalisation.Entities; 

public class CloudNotConnectedException : Exception
{
    public CloudNotConnectedException()
    {
    }

    public CloudNotConnectedException(string message)
        : base(message)
    {
    }

    public CloudNotConnectedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
