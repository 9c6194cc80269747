using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Authentication;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common.Exceptions;
using NorleZo.Fiscalisation.Provider;

namespace NorleZo.Fiscalisation.Entities;

public static class ExceptionStatusCodeMapper
{
    /// <summary>
    /// Checks run in order and the first match wins; anything unmatched, including null, falls
    /// through to 500.
    /// </summary>
    public static HttpStatusCode GetStatusCodeForException(Exception ex)
    {
        // 400 (BadRequest)
        // The server cannot or will not process the request due to an apparent client error
        // (e.g., malformed request syntax, size too large, invalid request message framing, or deceptive request routing).
        if (ex is InvalidOperationException or ClosingRequiredException)
        {
            return HttpStatusCode.BadRequest;
        }

        // 402 (Payment Required)
        // This code is not formally defined in any standard,
        // but is reserved for future use. Sometimes this code is used to indicate that a request cannot be processed until some monetary transaction has occurred.
        // (This code is not probably supported by all cash registers)
        if (ex is LicenseException)
        {
            return HttpStatusCode.PaymentRequired;
        }

        // 403 (SecurityException)
        // The server understood the request, but is refusing to fulfil it. Authorization will not help and the request should not be repeated.
        if (ex is SecurityException or AuthenticationException)
        {
            return HttpStatusCode.Forbidden;
        }

        // 404 (Not Found)
        // The requested resource could not be found but may be available in the future. Subsequent requests by the client are permissible
        if (ex is KeyNotFoundException or DirectoryNotFoundException or FileNotFoundException)
        {
            return HttpStatusCode.NotFound;
        }

        // 406 (Not Acceptable)
        // Indicates that the resource identified by the request is not capable of generating
        // a representation corresponding to one of the media types in the Accept header of the request.
        if (ex is InvalidDataException or NotSupportedException)
        {
            return HttpStatusCode.NotAcceptable;
        }

        // 408 (Request Timeout)
        // The server timed out waiting for the request.
        if (ex is TimeoutException)
        {
            return HttpStatusCode.RequestTimeout;
        }

        // 409 (Conflict)
        // Indicates that the request could not be processed because of conflict in the current state of the resource
        if (ex is DataException or FileAlreadyExistsException or AlreadyExistsException)
        {
            return HttpStatusCode.Conflict;
        }

        // 413 (Request Entity Too Large)
        // The request entity is larger than limits defined by server; the server might close the connection or return an Retry-After header field.
        if (ex is EntityTooLargeException)
        {
            return HttpStatusCode.RequestEntityTooLarge;
        }

        // 422 (Unprocessable Entity)
        // The request was well-formed (i.e., syntactically correct) but was unable to be followed due to semantic errors.
        if (ex is ArgumentNullException or ArgumentOutOfRangeException or ArgumentException or ValidationException)
        {
            return HttpStatusCode.UnprocessableEntity;
        }

        // 424 (Failed Dependency)
        // The server encountered an unrecoverable error.
        // The dependency is a server that the server needed to communicate with in order to fulfil the request, such as Fiscalisation Cloud
        if (ex is CloudNotConnectedException)
        {
            return HttpStatusCode.FailedDependency;
        }

        // 501 (Not Implemented)
        // The server either does not recognise the request method, or it lacks the ability to fulfill the request.
        // Usually this implies future availability (e.g., a new feature of a web-service API).
        if (ex is NotImplementedException)
        {
            return HttpStatusCode.NotImplemented;
        }

        // 500 (Internal Server Error)
        // A generic error message, given when an unexpected condition was encountered and no more specific message is suitable.
        return HttpStatusCode.InternalServerError;
    }
}
