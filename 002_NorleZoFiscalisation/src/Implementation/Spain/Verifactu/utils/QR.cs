/*
 * Builds invoice verification URLs that carry the issuer tax id, series number, issue date and
 * total amount as query parameters. Three overloads feed one core method. The first takes the
 * values directly. The second unpacks a parameter object. The third pulls the values from a
 * registration record and rejects any other record type.
 */
using System;
using NorleZo.Fiscalisation;
using System.Net;
using NorleZo.Fiscalisation.Implementation;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu.utils
{
    /// <summary>
    /// Carries the four values the URL needs, as plain strings that are passed on without any
    /// checks.
    /// </summary>
    public class QRValidationParameters
    {
        public string Nif { get; set; }
        public string NumSerie { get; set; }
        public string FechaExpeditionFactura { get; set; }
        public string ImporteTotal { get; set; }
    }

    /// <summary>
    /// Utilities for AEAT (Spanish tax agency) QR (new invoice registration)
    /// validation urls
    /// </summary>
    public static class QR
    {
        /// <summary>
        /// Generates a url for the validation url, hitting the AEAT endpoint for this purpose
        /// </summary>
        public static string GetVerificationUrl(
            string invoiceVerificationUrlBase,
            string nif,
            string numserie,
            string fechaExpedicionFactura,
            string importeTotal
        )
        {
            // URL-encode all parameters to avoid issues with &, =, spaces, etc.
            var encodedNif = WebUtility.UrlEncode(nif);
            var encodedNumSerie = WebUtility.UrlEncode(numserie);
            var encodedFecha = WebUtility.UrlEncode(fechaExpedicionFactura);
            var encodedImporte = WebUtility.UrlEncode(importeTotal);

            // The base is inserted as given, without encoding. The parameter names are fixed and
            // always appear in this order. A null value encodes to null and shows up as an empty
            // parameter value.
            return $"{invoiceVerificationUrlBase}?nif={encodedNif}&numserie={encodedNumSerie}&fecha={encodedFecha}&importe={encodedImporte}";
        }

        public static string GetVerificationUrl(string invoiceVerificationUrlBase, QRValidationParameters validationParameters)
        {
            // Only a null object is rejected here; null properties inside it pass through and
            // become empty query values.
            if (validationParameters == null)
            {
                throw new Exception("Validation parameters for QR validation url generation are empty");
            }
            return GetVerificationUrl(invoiceVerificationUrlBase,
                validationParameters.Nif,
                validationParameters.NumSerie,
                validationParameters.FechaExpeditionFactura,
                validationParameters.ImporteTotal);
        }

        public static string GetVerificationUrl(string invoiceVerificationUrlBase, string nif,
            global::Verifactu.RegistroFacturaType verifactuReceipt)
        {
            // Only a registration Item supplies the series number, issue date and total; the NIF
            // comes from the caller instead. Any other Item type, and a null Item, throws.
            if (verifactuReceipt.Item is global::Verifactu.RegistroFacturacionAltaType altaReceipt)
            {
                string numserie = altaReceipt.IDFactura.NumSerieFactura;
                string fechaExpedicionFactura = altaReceipt.IDFactura.FechaExpedicionFactura;
                string importeTotal = altaReceipt.ImporteTotal;

                return GetVerificationUrl(invoiceVerificationUrlBase, nif, numserie, fechaExpedicionFactura, importeTotal);
            }
            else
            {
                throw new Exception("VERI*FACTU GetVerificationUrl: cancellation receipts are not supported.");
            }
        }
    }
}
