/*
 * Builds an identifier string for a Verifactu registration document by joining a fixed prefix, the
 * issuer's NIF and the first record's operation date reformatted as ddMMyy.
 */
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu.utils;
using System;
using System.Globalization;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu
{
    internal static class VerifactuHelpers
    {
        internal static string GetVerifactuIdentifier(global::Verifactu.RegFactuSistemaFacturacion verifactuDocument)
        {
            var fechaOperacionFormatted = GetFechaOperacion(verifactuDocument, "ddMMyy");

            return "VERIFACTU-" + verifactuDocument.Cabecera.ObligadoEmision.NIF + "-" + fechaOperacionFormatted;
        }

        private static string GetFechaOperacion(global::Verifactu.RegFactuSistemaFacturacion verifactuDocument, string format)
        {
            // Only the first record is read, and its Item is cast to the registration type, so an
            // Item of any other type makes the cast throw.
            var bookDate = ((global::Verifactu.RegistroFacturacionAltaType)verifactuDocument.RegistroFactura[0].Item).FechaOperacion;

            if (!string.IsNullOrEmpty(format))
            {
                // The stored text must be a two-digit day, a two-digit month and a four-digit year
                // separated by dashes, or a FormatException is thrown; ddMMyy then drops the
                // dashes and the century.
                if (!DateTime.TryParseExact(bookDate, "dd-MM-yyyy", null, DateTimeStyles.None, out DateTime bookDt))
                {
                    throw new FormatException("Invalid date format for bookDate: " + bookDate);
                }

                return bookDt.ToString(format);
            }

            // With a null or empty format, the stored string is returned as is, unparsed and
            // unchecked.
            return bookDate;
        }
    }
}
