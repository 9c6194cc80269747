/*
 * Wraps a string-producing delegate as a WCF message body, writing the returned text verbatim into
 * the SOAP body each time the body is written.
 */
using System;
using System.ServiceModel.Channels;
using System.Xml;

namespace NorleZo.Fiscalisation.Implementation.Croatia.Service
{
    public class CroatiaBodyWriter : BodyWriter
    {
        private Func<string> _getBody;

        public CroatiaBodyWriter(Func<string> getBody) : base(true)
        {
            _getBody = getBody ?? throw new ArgumentNullException(nameof(getBody));
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            writer.WriteRaw(_getBody.Invoke());
        }
    }
}
