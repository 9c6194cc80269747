/*
 * Builds the WEB-SRM request bodies with Newtonsoft JObjects, sends them with SendJson, and reads
 * the answers back into the model classes. SendJson never throws: a failure of any step comes back
 * as a ResponseWEBSRM with status -1 and the exception. Each Parse method finds its named root
 * object, reads the fields as strings, and collects the errors through _Errors. A field that is
 * missing becomes null, and a missing error list becomes an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model;
using NorleZo.Fiscalisation.Signing;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils
{
    /// <summary>
    /// The JSON of the WEB-SRM requests (reqCertif, reqUtil, reqDoc; transactions are serialized from their model),
    /// the HTTP exchange, and the reading of the answers (retourCertif, retourUtil, retourDoc, retourTrans), whose
    /// errors come as "listErr" entries {id, mess, codRetour, noTrans}.
    /// </summary>
    internal static class UtilesJSON
    {
        internal static string GetJsonCertificate(string modif, string csr, string noSerie)
        {
            // Only "modif" is always written. For example, ("SUP", null, "X1") gives
            // {"reqCertif":{"modif":"SUP","noSerie":"X1"}}, with no "csr" key.
            var request = new JObject { ["modif"] = modif };
            if (csr != null)
            {
                request["csr"] = csr;
            }

            if (noSerie != null)
            {
                request["noSerie"] = noSerie;
            }

            // Formatting.None gives compact JSON, so the bytes that are sent are exactly this
            // string.
            return new JObject { ["reqCertif"] = request }.ToString(Formatting.None);
        }

        internal static string GetJsonUser(string modif, string nomMandt, string noTPS, string noTVQ)
        {
            // Unlike the certificate request, a null argument here is still written, as a JSON
            // null value.
            return new JObject
            {
                ["reqUtil"] = new JObject { ["modif"] = modif, ["nomMandt"] = nomMandt, ["noTPS"] = noTPS, ["noTVQ"] = noTVQ }
            }.ToString(Formatting.None);
        }

        internal static string GetJsonDocument(string typDoc, string doc)
        {
            return new JObject { ["reqDoc"] = new JObject { ["typDoc"] = typDoc, ["doc"] = doc } }.ToString(Formatting.None);
        }

        internal static string IndentJson(string json)
        {
            // Throws JsonReaderException when the text is not JSON.
            return JToken.Parse(json).ToString(Formatting.Indented);
        }

        /// <summary>
        /// POSTs the JSON with the headers; with a serial number the certificate of that serial number (the SEV's)
        /// authenticates the TLS connection. Failures give status code -1 and the exception.
        /// </summary>
        internal static ResponseWEBSRM SendJson(string url, List<KeyValuePair<string, string>> httpHeaders, string json, string certificateSerialNumber, int timeoutMs,
            ITrustedCertificateStore iTrustedCertificateStore, ILogger logger)
        {
            // Starting at -1 means an exception thrown before any response arrives leaves "no
            // answer" as the status.
            var result = new ResponseWEBSRM { StatusCode = -1 };
            try
            {
                // A new handler and client are made and disposed on each call, so no connection is
                // reused between calls.
                using var handler = new HttpClientHandler();
                if (certificateSerialNumber != null)
                {
                    // This throw happens inside the try, so a missing certificate ends as status
                    // -1 with this exception.
                    var certificate = Utiles.GetCertificate(certificateSerialNumber, iTrustedCertificateStore)
                                      ?? throw new InvalidOperationException("Certificate with serial number " + certificateSerialNumber + " not found.");
                    handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                    handler.ClientCertificates.Add(certificate);
                }

                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(timeoutMs) };
                using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
                foreach (var header in httpHeaders)
                {
                    // The return value is ignored, so a header that the request headers refuse,
                    // such as a content header, is dropped silently.
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                logger.LogDebug("WEB-SRM request {Url}: {Json}", url, json);
                // This blocks the calling thread; a timeout surfaces as an exception and takes the
                // -1 path.
                using var response = client.Send(request);
                // A non-success status does not throw, so error answers still have their body, and
                // its listErr entries, read.
                result.StatusCode = (int)response.StatusCode;
                result.StatusDescription = response.ReasonPhrase;
                result.ResponseJsonWEBSRM = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                logger.LogDebug("WEB-SRM response {StatusCode}: {Json}", result.StatusCode, result.ResponseJsonWEBSRM);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "WEB-SRM request to {Url} failed.", url);
                // This is reset because a failure while reading the body comes after the real
                // status code has already been stored.
                result.StatusCode = -1;
                result.StatusDescription = ex.Message;
                result.ResponseExceptionWEBSRM = ex;
            }

            return result;
        }

        internal static ResponseCertificats ParseResponseCertificates(string json)
        {
            // A missing "retourCertif" yields an empty object, so every field is null. Text that
            // is not JSON makes JObject.Parse throw here.
            var answer = _Answer(json, "retourCertif");
            return new ResponseCertificats((string)answer["casEssai"], (string)answer["certifPSI"], (string)answer["certif"], (string)answer["idApprl"],
                (string)answer["jsonVersi"], _Errors(answer["listErr"]));
        }

        internal static ResponseUtilisateur ParseResponseUtilisateur(string json)
        {
            var answer = _Answer(json, "retourUtil");
            return new ResponseUtilisateur((string)answer["jsonVersi"], (string)answer["casEssai"], (string)answer["noTPS"], (string)answer["noTVQ"], _Errors(answer["listErr"]));
        }

        internal static ResponseDocument ParseResponseDocument(string json)
        {
            var answer = _Answer(json, "retourDoc");
            return new ResponseDocument((string)answer["jsonVersi"], (string)answer["casEssai"], (string)answer["noDoc"], _Errors(answer["listErr"]));
        }

        /// <summary>
        /// The current transaction's part (retourTransActu) and the lot's part (retourTransLot); the errors of both.
        /// </summary>
        internal static ResponseTransaction ParseResponseTransaction(string json)
        {
            var answer = _Answer(json, "retourTrans");
            // A missing part becomes an empty object, so its fields read as null instead of
            // failing.
            var current = answer["retourTransActu"] as JObject ?? new JObject();
            var lot = answer["retourTransLot"] as JObject ?? new JObject();
            // The current transaction's errors come first, followed by the lot's errors.
            return new ResponseTransaction((string)answer["jsonVersi"], (string)answer["casEssai"], (string)current["noTrans"], (string)current["psiNoTrans"],
                (string)current["psiDatTrans"], (string)lot["noLot"], (string)lot["datLot"], _Errors(current["listErr"]).Concat(_Errors(lot["listErr"])).ToList());
        }

        /// <summary>
        /// Logs the errors of an answer and returns them as one text ("id: message (code)", joined by " | ").
        /// </summary>
        internal static string ExtendedErrorLogging(string json, ILogger logger)
        {
            JToken token;
            try
            {
                // Empty or whitespace input gives a null token, which leads to an empty list and
                // the result "".
                token = string.IsNullOrWhiteSpace(json) ? null : JToken.Parse(json);
            }
            catch (JsonReaderException)
            {
                logger.LogError("WEB-SRM answer: {Answer}", json);
                // A body that is not JSON is logged and returned unchanged, as the error text.
                return json;
            }

            // The recursive path "..listErr" finds error lists at any depth, so the same call
            // serves every answer kind, including both parts of retourTrans.
            return ExtendedErrorLogging(token?.SelectTokens("..listErr").SelectMany(_Errors).ToList() ?? new List<ErrorWEBSRM>(), logger);
        }

        internal static string ExtendedErrorLogging(List<ErrorWEBSRM> errors, ILogger logger)
        {
            // For example, an error with id "E1" and mess "bad" gives "E1: bad", and with
            // codRetour "12" it gives "E1: bad (12)".
            var texts = errors.Select(e => $"{e.Id}: {e.Mess}" + (e.CodRetour != null ? $" ({e.CodRetour})" : "")).ToList();
            texts.ForEach(text => logger.LogError("WEB-SRM error {Error}", text));
            return string.Join(" | ", texts);
        }

        private static JObject _Answer(string json, string name)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new JObject();
            }

            return JObject.Parse(json)[name] as JObject ?? new JObject();
        }

        private static List<ErrorWEBSRM> _Errors(JToken listErr)
        {
            // A listErr that is not an array, and any entry in it that is not an object, are
            // skipped rather than failing.
            return (listErr as JArray ?? new JArray()).OfType<JObject>()
                .Select(e => new ErrorWEBSRM((string)e["id"], (string)e["mess"], (string)e["codRetour"], (string)e["noTrans"]))
                .ToList();
        }
    }
}
