namespace NorleZo.Fiscalisation.Implementation.Norway.Saft;

using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleZo.Fiscalisation.Implementation.Norway.Saft.Model;

/// <summary>
/// Validates a generated <c>auditfile</c> against the RF-1379 (Norsk SAF-T) XSD that ships
/// embedded in this assembly, so a mapping gap becomes a specific error here.
/// </summary>
public static class NorwaySaftValidator
{
    /// <summary>
    /// Target namespace supplied when the embedded schema is loaded for validation.
    /// </summary>
    public const string SaftNamespace = "urn:StandardAuditFile-Taxation-CashRegister:NO";

    private const string XsdResourceSuffix = "Norwegian_SAF-T_Cash_Register_Schema_v_1.00.xsd";

    /// <summary>
    /// Serialises <paramref name="file"/> and returns every schema violation, one string per error.
    /// An empty list means the file is structurally valid against RF-1379.
    /// </summary>
    public static IReadOnlyList<string> Validate(auditfile file)
    {
        if (file == null)
        {
            throw new ArgumentNullException(nameof(file));
        }

        // The schema is loaded again on every call; nothing is cached between validations.
        var schemaSet = new XmlSchemaSet();
        using (Stream schemaStream = OpenSchemaStream())
        using (XmlReader schemaReader = XmlReader.Create(schemaStream))
        {
            // The schema is registered under SaftNamespace, and this must match the namespace on
            // the generated root element or nothing would be validated against it.
            schemaSet.Add(SaftNamespace, schemaReader);
        }

        var errors = new List<string>();

        using var xmlStream = new MemoryStream();
        new XmlSerializer(typeof(auditfile)).Serialize(xmlStream, file);
        // Rewind after serialising, or the reader would start at the end of the stream and see no
        // content.
        xmlStream.Position = 0;

        var settings = new XmlReaderSettings
        {
            ValidationType = ValidationType.Schema,
            Schemas = schemaSet,
        };
        settings.ValidationEventHandler += (_, e) =>
        {
            // Warnings are dropped; only errors count toward the result, so IsValid ignores them.
            if (e.Severity == XmlSeverityType.Error)
            {
                errors.Add(e.Message);
            }
        };

        using (XmlReader reader = XmlReader.Create(xmlStream, settings))
        {
            // Validation happens only while reading, so the whole document has to be consumed.
            while (reader.Read())
            {
                // Drain the document so schema validation completes and every violation is reported.
            }
        }

        return errors;
    }

    /// <summary>True when <paramref name="file"/> passes RF-1379 with no schema violations.</summary>
    public static bool IsValid(auditfile file) => Validate(file).Count == 0;

    private static Stream OpenSchemaStream()
    {
        Assembly assembly = typeof(NorwaySaftValidator).Assembly;

        // Embedded-resource names carry the folder path as a prefix, so match on the file name suffix.
        string? resourceName = assembly.GetManifestResourceNames()
            .FirstOrDefault(n => n.EndsWith(XsdResourceSuffix, StringComparison.Ordinal));

        if (resourceName == null)
        {
            throw new InvalidOperationException(
                $"Embedded RF-1379 schema resource ending with '{XsdResourceSuffix}' was not found in assembly '{assembly.GetName().Name}'.");
        }

        // The name came from the manifest list just above, so the stream is expected to exist; the
        // caller disposes it.
        return assembly.GetManifestResourceStream(resourceName)!;
    }
}
