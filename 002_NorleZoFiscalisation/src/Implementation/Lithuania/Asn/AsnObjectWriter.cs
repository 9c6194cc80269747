/*
 * Serializes an object into one ASN.1 SEQUENCE using the encoding rules fixed at construction,
 * writing each readable property marked with AsnValueAttribute as an INTEGER or OCTET STRING, in
 * ascending Order.
 */
using System;
using System.Formats.Asn1;
using System.Linq;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Asn
{
    public class AsnObjectWriter
    {
        private AsnEncodingRules _encodingRules;

        public AsnObjectWriter(AsnEncodingRules encodingRules)
        {
            _encodingRules = encodingRules;
        }

        public byte[] WriteObject(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            AsnWriter writer = new AsnWriter(_encodingRules);
            using (AsnWriter.Scope scope = writer.PushSequence())
            {
                // Properties without the attribute or without a getter are skipped, so an object
                // with none still encodes as an empty SEQUENCE.
                foreach (var prop in obj.GetType().GetProperties()
                    .Where(w => w.CanRead && w.CustomAttributes.Any(a => a.AttributeType == typeof(AsnValueAttribute)))
                    .OrderBy(o => o.GetCustomAttribute<AsnValueAttribute>().Order))
                {
                    var asnAttr = prop.GetCustomAttribute<AsnValueAttribute>(false);
                    switch (asnAttr.AsnType)
                    {
                        case AsnType.Integer:
                            // The value is unboxed straight to int, so an Integer-tagged property
                            // must hold an int.
                            writer.WriteInteger((int)prop.GetValue(obj));
                            break;
                        case AsnType.OctetString:
                            writer.WriteOctetString((byte[])prop.GetValue(obj));
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            // Encode runs after the using block has disposed the scope, which closes the SEQUENCE;
            // AsnWriter refuses to encode while a scope is still open.
            return writer.Encode();
        }
    }
}
