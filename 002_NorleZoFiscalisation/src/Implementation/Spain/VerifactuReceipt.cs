/*
 * Builds Spanish Verifactu invoice-registration messages from sales documents, serializes and
 * parses them as XML, and assembles query objects for looking up registered invoices. FromDocument
 * builds one header from the first document, then turns each document into a record. Each record's
 * Huella is a SHA-256 hash over key fields plus the previous record's Huella, so the records form
 * a chain. A ChainingTrailRecord carries that chain from one batch to the next. CreateXML wraps
 * FromDocument and serializes the result, and MergeMultipleReceiptsIntoBulk folds several messages
 * into one per issuer and header year. The installation suffix is static state read by every
 * record and search object built after it is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu.utils;
using NorleZo.Fiscalisation.Model.Document;
using IRCompliance = global::Verifactu;

namespace NorleZo.Fiscalisation.Implementation.Spain;

/// <summary>
/// All members are static; the only field reassigned at runtime is numeroInstallationSuffix, so a
/// suffix set by one caller shows up in what every other caller builds afterwards.
/// </summary>
public class VerifactuReceipt
{
    private static string facturaRectificadaPrefix = "REC";
    /// <summary>
    /// Appended to every NumeroInstalacion built by _generateNumeroInstalacion, both in
    /// registration records and in search objects.
    /// </summary>
    private static string numeroInstallationSuffix = "";

    /// <summary>
    /// Joins series and number with a hyphen, e.g. series "A" and number "17" give "A-17". The same
    /// string identifies the invoice in IDFactura, the hash input, the chaining link and
    /// corrected-invoice references, so all of these must keep this form for a chain to match.
    /// </summary>
    public static string GenerateNumSeriesFactura(Model.Document.Document document)
    {
        return document.DocumentNumberSeries + "-" + document.DocumentNumber;
    }

    /// <summary>
    /// Performs the same join from raw strings, for when only a ChainingTrailRecord is at hand; it
    /// must stay identical to the document overload or chaining links stop matching.
    /// </summary>
    public static string GenerateNumSeriesFactura(string documentNumberSeries, string documentNumber)
    {
        return documentNumberSeries + "-" + documentNumber;
    }

    /// <summary>
    /// Concatenates with no separator: client id, used version, then the shared static suffix.
    /// </summary>
    private static string _generateNumeroInstalacion(FiscalClient client)
    {
        return client.UniqueClientId + client.UsedVersion + numeroInstallationSuffix;
    }

    /// <summary>
    /// Builds the header for one message, with the document's fiscal client as issuer. In the
    /// format "31-12-yyyy" everything before yyyy is copied literally, so only the year comes from
    /// now and FechaFinVeriFactu names the last day of that year; MergeMultipleReceiptsIntoBulk
    /// groups messages by this value.
    /// </summary>
    private static IRCompliance.CabeceraType _createHeader(Model.Document.Document document, DateTime now)
    {
        var cabecera = new IRCompliance.CabeceraType()
        {
            ObligadoEmision = new IRCompliance.PersonaFisicaJuridicaESType()
            {
                NombreRazon = document.FiscalClient.CompanyName,
                NIF = document.FiscalClient.CompanyTaxNumber,
            },
            RemisionVoluntaria = new IRCompliance.CabeceraTypeRemisionVoluntaria()
            {
                FechaFinVeriFactu = now.ToString("31-12-yyyy"),
                Incidencia = IRCompliance.IncidenciaType.N,
                IncidenciaSpecified = true,
            }
        };
        return cabecera;
    }

    /// <summary>
    /// Builds field=value pairs joined by "&amp;" in list order, hashes the UTF-8 bytes with
    /// SHA-256 and returns 64 uppercase hex characters, so both field order and field names change
    /// the result.
    /// </summary>
    private static string _GetHash(IEnumerable<(string field, string value)> parts)
    {
        var cadena = string.Join("&", parts.Select(p => $"{p.field}={p.value}"));
        using var sha = SHA256.Create();
        var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(cadena));
        // BitConverter gives pairs such as "0A-1F"; removing the hyphens leaves one continuous hex
        // string.
        return BitConverter.ToString(bytes).Replace("-", "").ToUpper();
    }

    /// <summary>
    /// Serializes the record, adds an enveloped XML-DSig signature over the document and
    /// deserializes the result back into a record object. The certificate must hold an RSA private
    /// key, since that key becomes the signing key.
    /// </summary>
    private static IRCompliance.RegistroFacturaType SignReceipt(IRCompliance.RegistroFacturaType receipt,
        X509Certificate2 certificate)
    {
        var xmlDoc = new XmlDocument();
        // Whitespace is kept so the loaded document matches the serialized text that the digest is
        // computed over.
        xmlDoc.PreserveWhitespace = true;

        var serializer = new XmlSerializer(typeof(IRCompliance.RegistroFacturaType));
        using (var ms = new MemoryStream())
        {
            serializer.Serialize(ms, receipt);
            ms.Position = 0;
            xmlDoc.Load(ms);
        }

        // Firmado
        var signedXml = new SignedXml(xmlDoc);
        signedXml.SigningKey = certificate.GetRSAPrivateKey();

        var reference = new Reference();
        reference.Uri = "";
        var env = new XmlDsigEnvelopedSignatureTransform();
        // The enveloped transform leaves the Signature element out of its own digest, which allows
        // that element to be appended inside the signed root after the signature is computed.
        reference.AddTransform(env);

        signedXml.AddReference(reference);

        var keyInfo = new KeyInfo();
        // Embeds the certificate so a verifier can take the public key from the signature itself.
        keyInfo.AddClause(new KeyInfoX509Data(certificate));
        signedXml.KeyInfo = keyInfo;

        signedXml.ComputeSignature();

        var xmlDigitalSignature = signedXml.GetXml();
        // ImportNode is needed because GetXml builds the element outside xmlDoc; the element
        // becomes the last child of the root.
        xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));

        // Deserializar el XML firmado de vuelta al objeto
        using (var sr = new StringReader(xmlDoc.OuterXml))
        {
            return (IRCompliance.RegistroFacturaType)serializer.Deserialize(sr);
        }
    }


    /// <summary>
    /// Builds one record per document in input order. The lambda captures lastRecord and reassigns
    /// it after each record, so each document chains to the record built just before it. ToArray
    /// runs the Select once and in sequence.
    /// </summary>
    private static IRCompliance.RegistroFacturaType[] _CreateBody(IEnumerable<Model.Document.Document> documents,
        DateTime now, ChainingTrailRecord? lastRecord)
    {
        return documents.Select(document =>
        {
            var isSimplifiedInvoice = true;
            // A gross total above upperLimitForFullReceipt2 makes a full invoice with a recipient;
            // any other total stays simplified.
            if (IsEligibleForFullInvoice(document))
            {
                isSimplifiedInvoice = false;
            }


            // On this path isCorrection is false and documentToCorrect is null, so TipoFactura
            // comes out as F1 or F2.
            var record = _CreateBodyForOneDocument(document, now, isSimplifiedInvoice, false, null, lastRecord);
            // The next document in the batch chains to the record just built, not to the one before the batch.
            lastRecord = new ChainingTrailRecord()
            {
                BookDate = document.BookDate.DateTime,
                DocumentNumber = document.DocumentNumber,
                DocumentNumberSeries = document.DocumentNumberSeries,
                Signature = ((IRCompliance.RegistroFacturacionAltaType)record.Item).Huella
            };
            return record;
        }).ToArray();
    }


    /// <summary>
    /// Builds one registration record and its Huella. The fields in criticalHashString use the same
    /// formats as their counterparts in the record (dd-MM-yyyy dates, "0.00" invariant amounts), so
    /// the hash matches what is sent. Changing a format in only one place breaks that match.
    /// </summary>
    private static IRCompliance.RegistroFacturaType _CreateBodyForOneDocument(Model.Document.Document document, DateTime now,
        bool isSimplifiedInvoice = true, bool isCorrection = false, Model.Document.Document? documentToCorrect = null,
        ChainingTrailRecord? lastRecord = null)
    {
        // Holds the hash input in a fixed order; TipoFactura is inserted further down, once it is
        // known.
        var criticalHashString = new List<(string field, string value)>
        {
            ("IDEmisorFactura", document.FiscalClient.CompanyTaxNumber),
            ("NumSerieFactura", GenerateNumSeriesFactura(document)),
            ("FechaExpedicionFactura", document.BookDate.ToString("dd-MM-yyyy")),
            ("CuotaTotal", document.GetItemAndBookingPositions().Sum(p => p.TaxValue)
                .ToString("0.00", CultureInfo.InvariantCulture)),
            ("ImporteTotal",
                document.GetTotalGrossAmount().ToString("0.00", CultureInfo.InvariantCulture)),
            ("Huella", lastRecord == null ? "" : lastRecord.Signature),
            ("FechaHoraHusoGenRegistro", now.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture)),
        };

        // The default marks the record as first in its chain; it is replaced below when a previous
        // record is known.
        var encadenamiento = new IRCompliance.RegistroFacturacionAltaTypeEncadenamiento()
        {
            Item = IRCompliance.PrimerRegistroCadenaType.S
        };
        // The link repeats the previous record's date, number and Huella. Its issuer is taken from
        // the current document, not from the previous record.
        if (lastRecord != null)
        {
            encadenamiento = new IRCompliance.RegistroFacturacionAltaTypeEncadenamiento()
            {
                Item = new IRCompliance.EncadenamientoFacturaAnteriorType()
                {
                    FechaExpedicionFactura = lastRecord.BookDate.ToString("dd-MM-yyyy"),
                    Huella = lastRecord.Signature,
                    NumSerieFactura = GenerateNumSeriesFactura(lastRecord.DocumentNumberSeries, lastRecord.DocumentNumber),
                    IDEmisorFactura = document.FiscalClient.CompanyTaxNumber,
                }
            };
        }

        // IDFactura, the operation date and the amounts come straight from the document.
        // TipoFactura, the recipient flag and the correction data are filled in after construction
        // because they depend on isSimplifiedInvoice and isCorrection.
        var record = new IRCompliance.RegistroFacturaType
        {
            Item = new IRCompliance.RegistroFacturacionAltaType()
            {
                IDVersion = IRCompliance.VersionType.Item10,
                IDFactura = new IRCompliance.IDFacturaExpedidaType()
                {
                    IDEmisorFactura = document.FiscalClient.CompanyTaxNumber, // required for every invoice
                    NumSerieFactura = GenerateNumSeriesFactura(document), // required for every invoice
                    FechaExpedicionFactura = document.BookDate.ToString("dd-MM-yyyy"), // required for every invoice
                },
                RefExterna = document.DocumentId,
                NombreRazonEmisor = document.FiscalClient.CompanyName, // required for every invoice
                Subsanacion = isCorrection == false ? IRCompliance.SubsanacionType.N : IRCompliance.SubsanacionType.S, // Indicates whether the invoice is a correction
                SubsanacionSpecified = true,
                FechaOperacion = document.BookDate.ToString("dd-MM-yyyy"), // required for every invoice
                DescripcionOperacion = string.Join(",",
                    document.GetItemAndBookingPositions().Select(p => p.GetCaption())), // required for every invoice
                FacturaSimplificadaArt7273 = IRCompliance.SimplificadaCualificadaType.N, // Indicates whether the invoice is simplified or not = cuando es factura mas grande que 400€
                FacturaSimplificadaArt7273Specified = true,
                Macrodato = IRCompliance.MacrodatoType.N, // Indicates whether the invoice contains sensitive data
                MacrodatoSpecified = true,
                EmitidaPorTerceroODestinatario = IRCompliance.TercerosODestinatarioType.D, // Indicates whether the invoice is emitted by a third party or the recipient; D = self issued
                EmitidaPorTerceroODestinatarioSpecified = false,
                Cupon = IRCompliance.CuponType.N, // Indicates whether the invoice is a coupon
                CuponSpecified = true,
                Desglose = document.GetItemAndBookingPositions().Select(p => new IRCompliance.DetalleType()
                {
                    Impuesto = IRCompliance.ImpuestoType.Item01,
                    ImpuestoSpecified = true,
                    ClaveRegimen = IRCompliance.IdOperacionesTrascendenciaTributariaType.Item01,
                    ClaveRegimenSpecified = true,
                    Item = IRCompliance.CalificacionOperacionType.S1,
                    TipoImpositivo = p.VatPercent.ToString("0.00", CultureInfo.InvariantCulture),
                    BaseImponibleOimporteNoSujeto = p.NetValue.ToString("0.00", CultureInfo.InvariantCulture),
                    CuotaRepercutida = p.TaxValue.ToString("0.00", CultureInfo.InvariantCulture),
                }).ToArray(),
                CuotaTotal = document.GetItemAndBookingPositions().Sum(p => p.TaxValue)
                    .ToString("0.00", CultureInfo.InvariantCulture), // Total tax amount of the invoice positions
                ImporteTotal =
                    document.GetTotalGrossAmount().ToString("0.00", CultureInfo.InvariantCulture), // Total amount of the invoice in EUR
                Encadenamiento = encadenamiento,
                SistemaInformatico = new IRCompliance.SistemaInformaticoType()
                {
                    NombreRazon = SpainFiscalProperties.SoftwareCompanyName, // Software company name
                    Item = new IRCompliance.IDOtroType() // Software company ID
                    {
                        CodigoPais =
                            (IRCompliance.CountryType2)SpainFiscalProperties.SoftwareCompanyCountry,
                        IDType = IRCompliance.PersonaFisicaJuridicaIDTypeType.Item02,
                        ID = SpainFiscalProperties.SoftwareCompanyTaxNumber, // Software company tax number
                    },
                    NombreSistemaInformatico = document.FiscalClient.CashRegister.Software.Brand, // Software company name
                    IdSistemaInformatico = SpainFiscalProperties.IdSistemaInformatico, // Software ID
                    Version = document.FiscalClient.CashRegister.Software.Version, // Software version
                    NumeroInstalacion = _generateNumeroInstalacion(document.FiscalClient),
                    TipoUsoPosibleSoloVerifactu =
                        IRCompliance.SiNoType.S, // indicates only Verifactu is possible or Verifactu + signing of the invoice
                    TipoUsoPosibleMultiOT = IRCompliance.SiNoType.N,
                    IndicadorMultiplesOT = IRCompliance.SiNoType.N
                },
                FechaHoraHusoGenRegistro = now,
                TipoHuella = IRCompliance.TipoHuellaType.Item01,
            },
        };


        // Item holds the alta record assigned just above, so this cast cannot fail here.
        IRCompliance.RegistroFacturacionAltaType content = (IRCompliance.RegistroFacturacionAltaType)record.Item;

        // Chooses the invoice type: a simplified invoice gets R5 for a correction and F2
        // otherwise, and a full invoice gets R1 or F1. A correction flag without documentToCorrect
        // falls back to F2 or F1, while Subsanacion still reads S.
        if (isSimplifiedInvoice)
        {
            if (isCorrection == true && documentToCorrect != null)
            {
                content.TipoFactura = IRCompliance.ClaveTipoFacturaType.R5;
            }
            else
            {
                content.TipoFactura = IRCompliance.ClaveTipoFacturaType.F2;
            }

            content.FacturaSinIdentifDestinatarioArt61d = IRCompliance.CompletaSinDestinatarioType.S;
            content.FacturaSinIdentifDestinatarioArt61dSpecified = true;
        }
        else
        {
            if (isCorrection == true && documentToCorrect != null)
            {
                content.TipoFactura = IRCompliance.ClaveTipoFacturaType.R1;
            }
            else
            {
                content.TipoFactura = IRCompliance.ClaveTipoFacturaType.F1;
            }

            content.FacturaSinIdentifDestinatarioArt61d = IRCompliance.CompletaSinDestinatarioType.N;
            content.FacturaSinIdentifDestinatarioArt61dSpecified = true;
            // Adds exactly one recipient, taken from the document's partner, so a full invoice
            // needs Partner set or reading its Caption throws.
            content.Destinatarios = new IRCompliance.PersonaFisicaJuridicaType[1]
            {
                new()
                {
                    NombreRazon = document.Partner.Caption,
                    Item = document.Partner.TaxNumber,
                }
            };
        }

        // Adds the corrected-invoice reference and TipoRectificativa only when both the flag and
        // the original document are given.
        if (isCorrection == true && documentToCorrect != null)
        {
            content.TipoRectificativa = IRCompliance.ClaveTipoRectificativaType.S;
            content.TipoRectificativaSpecified = true;
            content.FacturasRectificadas =
            [
                new IRCompliance.IDFacturaARType()
                {
                    // The corrected invoice is identified by its BookDate, the date its own record was issued under.
                    FechaExpedicionFactura = documentToCorrect.BookDate.ToString("dd-MM-yyyy"),
                    IDEmisorFactura = documentToCorrect.FiscalClient.CompanyTaxNumber,
                    NumSerieFactura = GenerateNumSeriesFactura(documentToCorrect),
                }
            ];
        }

        // Index 3 puts TipoFactura right after FechaExpedicionFactura and before CuotaTotal,
        // giving "...&FechaExpedicionFactura=…&TipoFactura=F2&CuotaTotal=…"; the enum's ToString
        // yields its member name.
        criticalHashString.Insert(3, ("TipoFactura", content.TipoFactura.ToString()));
        // Huella is computed last, after TipoFactura is fixed; _CreateBody reads it back to chain
        // the next document.
        content.Huella = _GetHash(criticalHashString);

        return record;
    }

    static decimal upperLimitForFullReceipt1 = 400.0m;
    /// <summary>
    /// IsEligibleForFullInvoice compares the gross total against this value with a strict
    /// greater-than.
    /// </summary>
    static decimal upperLimitForFullReceipt2 = 3000.0m;

    // crear factura completa cuando el cliente tiene identificación fiscal.
    // cuando la factura es mayor que 400€, en este caso se tiene que incluir el destinatario.
    // Factura completa = toda la información del cliente
    // Factura simplificada = datos tienda sin info del cliente
    // Factura electronica = Factura completa en formato XML aprobado por la Agencia Tributaria = Facturae

    /// <summary>
    /// Checks if the given string is a valid date, does NOT contain time
    /// </summary>
    private static bool IsStringDateValid(string stringToCheck, string format = "yyyy-MM-dd")
    {
        // Requires an exact match: with DateTimeStyles.None, a value with a time part or
        // surrounding spaces fails, and with format "yyyy" only a four-digit year passes.
        return DateTime.TryParseExact(stringToCheck, format, CultureInfo.InvariantCulture, DateTimeStyles.None,
            out DateTime _);
    }

    /// <summary>
    /// Turns a checked yyyy-MM-dd date into the dd-MM-yyyy form the records carry.
    /// </summary>
    private static string ToRecordDate(string date)
    {
        // ParseExact throws FormatException on any other shape, so callers check with
        // IsStringDateValid first; the output swaps the positions of the day and the year.
        return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Changes the static suffix for every record and search object built afterwards in the
    /// process, including those built by other callers; objects already built keep the installation
    /// number they were given.
    /// </summary>
    public static void SetNumeroInstallationSuffix(string suffix)
    {
        numeroInstallationSuffix = suffix;
    }


    /// <summary>
    /// Merges multiple RegFactuSistemaFacturacion objects into a single one by combining their RegistroFactura arrays.
    /// </summary>
    /// <param name="regFactuSistemaFacturacions"></param>
    /// <returns></returns>
    public static IEnumerable<IRCompliance.RegFactuSistemaFacturacion> MergeMultipleReceiptsIntoBulk(
        IEnumerable<IRCompliance.RegFactuSistemaFacturacion> regFactuSistemaFacturacions)
    {
        // Count() enumerates the input, so a lazily built sequence is evaluated again for each
        // Count call and once more for the loop below.
        if (regFactuSistemaFacturacions.Count() == 0)
        {
            return new List<IRCompliance.RegFactuSistemaFacturacion>();
        }

        if (regFactuSistemaFacturacions.Count() == 1)
        {
            // A single message comes back unchanged, as the same sequence instance.
            return regFactuSistemaFacturacions;
        }

        // The key is the issuer NIF and the header's year-end date joined by "_"; messages sharing
        // both end up in one output message.
        var groupedByNifAndFecha = new Dictionary<string, (IRCompliance.CabeceraType, List<IRCompliance.RegistroFacturaType>)>();

        foreach (var receipt in regFactuSistemaFacturacions)
        {
            var key = receipt.Cabecera.ObligadoEmision.NIF + "_" + receipt.Cabecera.RemisionVoluntaria.FechaFinVeriFactu;
            if (!groupedByNifAndFecha.ContainsKey(key))
            {
                // The first message seen for a key supplies the header; later headers with the
                // same key are dropped, but their records are kept.
                groupedByNifAndFecha.Add(key, (receipt.Cabecera, new List<IRCompliance.RegistroFacturaType>()));
            }

            // Appends records in input order, e.g. inputs with 2 and 3 records under one key give
            // one message of 5 records, with the first input's two records first.
            groupedByNifAndFecha[key].Item2.AddRange(receipt.RegistroFactura);
        }

        // The result is a lazy Select, so each enumeration builds new message objects and new
        // arrays from the grouped lists.
        return groupedByNifAndFecha.Values.Select(group => new IRCompliance.RegFactuSistemaFacturacion
        {
            Cabecera = group.Item1,
            RegistroFactura = group.Item2.ToArray()
        });
    }

    /// <summary>
    /// Builds one complete message and the data for each record's QR check, and throws
    /// ArgumentException on null or empty input.
    /// </summary>
    public static IRCompliance.RegFactuSistemaFacturacion FromDocument(IEnumerable<Model.Document.Document> documents,
        ChainingTrailRecord? lastRecord, out IEnumerable<QRValidationParameters> qrValidationParameters)
    {
        if (documents == null || !documents.Any())
        {
            throw new ArgumentException("documents cannot be null or empty");
        }

        // Captured once, so the header year, every record's timestamp and every hash share the
        // same instant.
        var now = DateTime.Now;
        // The header, and with it the issuer of the whole message, comes from the first document
        // alone.
        var cabecera = _createHeader(documents.First(), now);
        // The records are built once, each chained to the one before it; the result and the QR
        // selection read the same records.
        var registroFacturaArray = _CreateBody(documents, now, lastRecord);


        var result = new IRCompliance.RegFactuSistemaFacturacion
        {
            Cabecera = cabecera,
            RegistroFactura = registroFacturaArray,
        };


        // The QR list is lazy and reads the records already built rather than building new ones,
        // so its values match the message. Each entry takes its NIF from the header, not from its
        // own record.
        qrValidationParameters = registroFacturaArray.OfType<IRCompliance.RegistroFacturaType>().Select(receipt =>
                new QRValidationParameters()
                {
                    Nif = cabecera.ObligadoEmision.NIF,
                    NumSerie = ((IRCompliance.RegistroFacturacionAltaType)receipt.Item).IDFactura.NumSerieFactura,
                    FechaExpeditionFactura = ((IRCompliance.RegistroFacturacionAltaType)receipt.Item).IDFactura
                        .FechaExpedicionFactura,
                    ImporteTotal = ((IRCompliance.RegistroFacturacionAltaType)receipt.Item).ImporteTotal
                });

        return result;
    }
    
    public static IRCompliance.RegFactuSistemaFacturacion FromDocument(IEnumerable<Model.Document.Document> documents,
        FiscalClient client, ChainingTrailRecord? lastRecord, out IEnumerable<QRValidationParameters> qrValidationParameters)
    {
        // Assigns client to each document while the sequence is enumerated. FromDocument
        // enumerates the sequence several times (Any, First, then the body), and each pass
        // reassigns the client before the document is read.
        return FromDocument(documents.Select(document =>
        {
            document.FiscalClient = client;
            return document;
        }), lastRecord, out qrValidationParameters);
    }


    public static string CreateXML(IEnumerable<Model.Document.Document> documents, FiscalClient client, ChainingTrailRecord? lastRecord, out IEnumerable<QRValidationParameters> qrValidationParameters)
    {
        // Uses the same client assignment as the FromDocument overload, then follows the XML path.
        return CreateXML(documents.Select(document =>
        {
            document.FiscalClient = client;
            return document;
        }), lastRecord, out qrValidationParameters);
    }
    
    
    public static string CreateXML(IEnumerable<Model.Document.Document> documents, ChainingTrailRecord? lastRecord, out IEnumerable<QRValidationParameters> qrValidationParameters)
    {
        var ns = new XmlSerializerNamespaces();
        ns.Add("", "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/SuministroLR.xsd");
        // Builds the message and the QR parameters, then serializes the message with the
        // single-argument overload below.
        var verifactuDocument = FromDocument(documents, lastRecord, out qrValidationParameters);
        return CreateXML(verifactuDocument);
    }

    public static string CreateXML(IRCompliance.RegFactuSistemaFacturacion verifactuDocument)
    {
        var ns = new XmlSerializerNamespaces();
        // Maps the default namespace to the schema namespace, so the serialized elements carry no
        // prefix.
        ns.Add("", "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/SuministroLR.xsd");
        var serializer = new XmlSerializer(typeof(IRCompliance.RegFactuSistemaFacturacion));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, verifactuDocument, ns);
            return writer.ToString();
        }
    }

    /// <summary>
    /// Reverses CreateXML. Blank input is rejected before the serializer runs, and malformed XML
    /// makes Deserialize throw InvalidOperationException.
    /// </summary>
    public static IRCompliance.RegFactuSistemaFacturacion ParseXML(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml))
        {
            throw new ArgumentException("xml cannot be null or empty", nameof(xml));
        }

        var serializer = new XmlSerializer(typeof(IRCompliance.RegFactuSistemaFacturacion));
        using (StringReader reader = new StringReader(xml))
        {
            return (IRCompliance.RegFactuSistemaFacturacion)serializer.Deserialize(reader);
        }
    }
    
    /// <summary>
    /// Determines whether a given document is eligible for a full invoice based upper limit.
    /// </summary>
    /// <returns>true if the total gross amount exceeds the upper limit</returns>
    public static bool IsEligibleForFullInvoice(Model.Document.Document document)
    {
        var totalAmount = document.GetTotalGrossAmount();
        // The comparison is strictly greater: a total of exactly 3000.00 stays simplified, while
        // 3000.01 becomes a full invoice.
        return totalAmount > upperLimitForFullReceipt2;
    }
    
    /// <summary>
    /// Builds a query for the client's registered invoices. The pagination values are checked
    /// first, then the issue-date range and the fiscal year, and the first failing check throws a
    /// plain Exception.
    /// </summary>
    public static IRCompliance.ConsultaFactuSistemaFacturacionType CreateSearchObject(FiscalClient client,
        IRCompliance.TipoPeriodoType fiscalPeriod, string fiscalYear, string IssueDateStart,
        string issueDateEnd,
        IRCompliance.ClaveTipoFacturaType? facturaType = null, Model.Partner? customer = null, string? invoiceNumber = null, string? externalInvoiceNumber = null, string? lastCreateDate = null, string? lastNumSeries = null)
    {
        IRCompliance.IDFacturaExpedidaBCType? clavePaginacion = null;
        // Pagination needs both the date and the series number from the previous page, or neither
        // of them.
        if ((lastCreateDate != null && lastNumSeries == null) || (lastCreateDate == null && lastNumSeries != null))
        {
            throw new Exception(
                "lastCreateDate and lastNumSeries must either both be provided or both be null");
        }
        
        if (lastCreateDate != null && lastNumSeries != null)
        {
            // The pagination date is checked in yyyy-MM-dd and sent in ClavePaginacion as
            // dd-MM-yyyy.
            if (!IsStringDateValid(lastCreateDate, "yyyy-MM-dd"))
            {
                throw new Exception("lastCreateDate must be in format 'yyyy-MM-dd'");
            }
            // The pagination key uses the client's own NIF as issuer.
            clavePaginacion = new IRCompliance.IDFacturaExpedidaBCType()
            {
                IDEmisorFactura = client.CompanyTaxNumber, // required for every invoice
                FechaExpedicionFactura = ToRecordDate(lastCreateDate),
                NumSerieFactura = lastNumSeries
            };
        }

        IRCompliance.ContraparteConsultaType? contraparte = null;
        // Sets a counterparty filter only when a customer is given; otherwise the filter stays
        // null.
        if (customer != null)
        {
            contraparte = new IRCompliance.ContraparteConsultaType()
            {
                NombreRazon = customer.Caption,
                Item = customer.TaxNumber,
            };
        }

        if (!IsStringDateValid(IssueDateStart, "yyyy-MM-dd"))
        {
            throw new Exception("IssueDateStart must be in format 'yyyy-MM-dd'");
        }

        if (!IsStringDateValid(issueDateEnd, "yyyy-MM-dd"))
        {
            throw new Exception("issueDateEnd must be in format 'yyyy-MM-dd'");
        }

        // fiscalYear is validated but sent as given, unlike the issue dates, which are reformatted
        // to dd-MM-yyyy.
        if (!IsStringDateValid(fiscalYear, "yyyy"))
        {
            throw new Exception("fiscalYear must be in format 'yyyy'");
        }
        
        // Sets both a date range and an imputation period. The system block is built the same way
        // as in _CreateBodyForOneDocument, including the shared installation suffix.
        IRCompliance.ConsultaFactuSistemaFacturacionType consultaFactuSistemaFacturacion = new IRCompliance.ConsultaFactuSistemaFacturacionType()
        {
            Cabecera = new IRCompliance.CabeceraConsultaSf()
            {
                IDVersion = IRCompliance.VersionType.Item10,

                IndicadorRepresentante = IRCompliance.IndicadorRepresentanteType.S, // rquerido, esto es para poder consultar como empressa de software
                IndicadorRepresentanteSpecified = true,
                Item = new IRCompliance.ObligadoEmisionConsultaType()
                {
                    // atributos requeridos del sujeto obligado
                    NIF = client.CompanyTaxNumber, // required for every invoice
                    NombreRazon = client.CompanyName, // required for every invoice
                }
            },
            FiltroConsulta =  new IRCompliance.LRFiltroRegFacturacionType()
            {
                ClavePaginacion = clavePaginacion, // not enough documentation on this
                Contraparte = contraparte, // not enough documentation on this
                FechaExpedicionFactura = new IRCompliance.FechaExpedicionConsultaType() // not enough documentation on this
                {
                    Item = new IRCompliance.RangoFechaExpedicionType()
                    {
                        Desde = ToRecordDate(IssueDateStart),
                        Hasta = ToRecordDate(issueDateEnd)
                    }
                },
                NumSerieFactura = invoiceNumber, // not enough documentation on this
                PeriodoImputacion = new IRCompliance.PeriodoImputacionType() // crucial is either PeriodoImputacion or FechaExpedicionFactura must be set, that is what it sais in the documentation
                {
                    Ejercicio = fiscalYear,
                    Periodo = fiscalPeriod
                },
                RefExterna = externalInvoiceNumber, // not enough documentation on this
                SistemaInformatico = new IRCompliance.SistemaInformaticoType()
                {
                    NombreRazon = SpainFiscalProperties.SoftwareCompanyName, // Software company name
                    Item = new IRCompliance.IDOtroType() // Software company ID
                    {
                        CodigoPais =
                            (IRCompliance.CountryType2)SpainFiscalProperties.SoftwareCompanyCountry,
                        IDType = IRCompliance.PersonaFisicaJuridicaIDTypeType.Item02,
                        ID = SpainFiscalProperties.SoftwareCompanyTaxNumber, // Software company tax number
                    },
                    NombreSistemaInformatico = client.CashRegister.Software.Brand, // Software company name
                    IdSistemaInformatico = SpainFiscalProperties.IdSistemaInformatico, // Software ID
                    Version = client.CashRegister.Software.Version, // Software version
                    NumeroInstalacion = _generateNumeroInstalacion(client),
                    TipoUsoPosibleSoloVerifactu =
                        IRCompliance.SiNoType.S, // indicates only Verifactu is possible or Verifactu + signing of the invoice
                    TipoUsoPosibleMultiOT = IRCompliance.SiNoType.N,
                    IndicadorMultiplesOT = IRCompliance.SiNoType.N
                }
            }
            
        };


        return consultaFactuSistemaFacturacion;
    }
}
