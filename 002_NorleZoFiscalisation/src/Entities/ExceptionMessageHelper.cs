/*
 * Builds the text reported for an exception. A null exception gives an empty string, and a
 * ValidationException with an inner exception gives both messages joined as "outer: inner".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Entities
{
    public static class ExceptionMessageHelper
    {
        public static string GetExceptionMessage(Exception ex)
        {
            if (ex is null)
            {
                return string.Empty;
            }

            if (ex is ValidationException && ex.InnerException != null)
            {
                return $"{ex.Message}: {ex.InnerException.Message}";
            }

            return ex.Message;
        }
    }
}
