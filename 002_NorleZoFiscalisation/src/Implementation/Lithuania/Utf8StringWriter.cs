/*
 * Declares an empty part of TrustedFiscalModuleLithuania and a StringWriter variant that reports
 * UTF-8 as its encoding.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania {
    #region Using Directives

    using Microsoft.Extensions.Logging;
    using RestSharp;
    using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
    using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.IO.Ports;
    using System.Text;
    using System.Xml.Serialization;

    #endregion

    public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable {
    }

    [SuppressMessage("Design", "CA1031")]
    internal class Utf8StringWriter : StringWriter {
        #region Properties

        /// <summary>
        /// StringWriter otherwise reports UTF-16; writers such as XmlSerializer take the declared
        /// encoding from this property, so XML written here declares utf-8 while the text itself
        /// stays a .NET string.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;

        #endregion
    }
}
