/*
 * Wraps every later stage of the ASP.NET Core pipeline. Each request is logged at debug level on
 * start, success and end, and any exception thrown downstream becomes a JSON ErrorModel response.
 * ConfigureGlobalExceptionHandler registers the middleware, and InvokeAsync calls the rest of the
 * pipeline. On failure, HandleExceptionAsync gets a status code for the exception type from
 * GetStatusCode and writes that code with the exception message as the body, and the error is then
 * logged.
 */
using Newtonsoft.Json;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Provider;
using NorleZo.FiscalService.Models.Api;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Net;
using System.Security;
using System.Security.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Threading.Tasks;

namespace NorleZo.FiscalService.Base.Middleware
{
	/// <summary>
	/// Extension for configuring the GlobalExceptionHandler
	/// </summary>
	public static class GobalExceptionHandler
	{
		/// <summary>
		/// Configure the global exception handler with ILogger ExceptionHandlerMiddleware
		/// </summary>
		/// <param name="app"></param>
		public static IApplicationBuilder ConfigureGlobalExceptionHandler(this IApplicationBuilder app)
		{
			app.UseMiddleware<ExceptionHandlerMiddleware>();

			return app;
		}
	}

	/// <summary>
	/// Global exception handler
	/// </summary>
	public class ExceptionHandlerMiddleware
	{
		private readonly RequestDelegate _next;
		private readonly ILogger<BasicLogger> _logger;

		public ExceptionHandlerMiddleware(RequestDelegate next, ILogger<BasicLogger> logger)
		{
			_logger = logger;
			_next = next;
		}

		public async Task InvokeAsync(HttpContext httpContext)
		{
			try
			{
				_logger.LogDebug($"Request [{httpContext.TraceIdentifier}]: start {httpContext.Request.Protocol} {httpContext.Request.Method} {httpContext.Request.Scheme}://{httpContext.Request.Host}{httpContext.Request.Path}{httpContext.Request.QueryString} ");
				// _next is the rest of the pipeline, so anything it throws, including from
				// controllers, lands in the catch below.
				await _next(httpContext);
				_logger.LogDebug("Request [" + httpContext.TraceIdentifier + "]: successful");
			}
			catch (Exception ex)
			{
				// The exception is not rethrown after the error body is written, so it stops here.
				// The end log in finally runs in both cases.
				await HandleExceptionAsync(httpContext, ex);
				_logger.LogError(ex, "Request [" + httpContext.TraceIdentifier + "] error");
			}
			finally
			{
				_logger.LogDebug("Request [" + httpContext.TraceIdentifier + "] end");
			}
		}

		private Task HandleExceptionAsync(HttpContext context, Exception exception)
		{
			var httpStatusCode = GetStatusCode(exception);

			var result = JsonConvert.SerializeObject(new ErrorModel
			{
				StatusCode = (int)httpStatusCode,
				Message = exception.Message
			});

			context.Response.ContentType = "application/json";
			context.Response.StatusCode = (int)httpStatusCode;
			return context.Response.WriteAsync(result);
		}

		/// <summary>
		/// Checks run top to bottom, the first match wins, and each is test also matches
		/// subclasses. ArgumentNullException and ArgumentOutOfRangeException reach the 422 branch
		/// in any case as ArgumentExceptions, and ObjectDisposedException maps to 400 as an
		/// InvalidOperationException. Example: BaseController.GetTrustedFiscalModule with an empty
		/// id throws ArgumentNullException and yields 422, while an unknown id throws
		/// KeyNotFoundException and yields 404. Any unlisted type falls through to 500.
		/// </summary>
		private HttpStatusCode GetStatusCode(Exception ex)
		{
			if (ex is InvalidOperationException || ex is ClosingRequiredException)
			{
				return HttpStatusCode.BadRequest;
			}
			if (ex is LicenseException)
			{
				return HttpStatusCode.PaymentRequired;
			}
			if (ex is SecurityException || ex is AuthenticationException)
			{
				return HttpStatusCode.Forbidden;
			}
			if (ex is KeyNotFoundException || ex is DirectoryNotFoundException || ex is FileNotFoundException)
			{
				return HttpStatusCode.NotFound;
			}
			if (ex is InvalidDataException || ex is NotSupportedException)
			{
				return HttpStatusCode.NotAcceptable;
			}
			if (ex is TimeoutException)
			{
				return HttpStatusCode.RequestTimeout;
			}
			if (ex is DataException || ex is FileAlreadyExistsException || ex is Common.Exceptions.AlreadyExistsException)
			{
				return HttpStatusCode.Conflict;
			}
			if (ex is EntityTooLargeException)
			{
				return HttpStatusCode.RequestEntityTooLarge;
			}
			if (ex is ArgumentNullException || ex is ArgumentOutOfRangeException || ex is ArgumentException || ex is ValidationException)
			{
				return HttpStatusCode.UnprocessableEntity;
			}
			if (ex is CloudNotConnectedException)
			{
				return HttpStatusCode.FailedDependency;
			}
			if (ex is NotImplementedException)
			{
				return HttpStatusCode.NotImplemented;
			}
			return HttpStatusCode.InternalServerError;
		}
	}
}
