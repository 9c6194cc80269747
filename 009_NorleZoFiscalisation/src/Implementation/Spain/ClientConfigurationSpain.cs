using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    /// <summary>
    /// Spanish country configuration. FiscalCountry is fixed to Spain.
    /// </summary>
    public class ClientConfigurationSpain : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Spain; }
        }

        /// <summary>
        /// Cloud Archive enabled.
        /// </summary>
        public bool CloudArchive { get; set; }
        /// <summary>
        ///  TicketBai developer license
        /// </summary>
        public string TicketBaiDevLicense { get; set; }
        
        /// <summary>
        /// Provides the country code and tax identification number of the company that supplied the software, according to the ISO 3166 2 alfa code.
        /// It must be the NIF of the company that develops and releases the application, completely independent of the VAT company identification.
        ///
        /// The NIF (Número de Identificación Fiscal is an indentification number that all legal and natural persons possess, issued by AEAT (Agencia Estatal de Administración Tributaria).
        /// NIF has a unique and permanent nature, assigned to everyone when registered, and must always appear in all transactions, even non-economic ones. .
        /// </summary>
        /// <see href="https://www.agenciatributaria.es/AEAT.desarrolladores/Desarrolladores/_Portlet_/DOCUMENTACION_Y_SOFTWARE/Especificaciones_funcionales/_Ficheros_/Real_Decreto_1007_2023/Schema_validation_Anexo_I_Real_Decreto_1007_2023_V_1_0.xsd">Anexo I - Real Decreto 1007 / 2203</see>
        public string SoftwareCompanyNifCode { get; set; }

        /// <summary>
        /// No Spanish values are encrypted, so this does nothing.
        /// </summary>
        public void Encrypt(Guid uniqueClientId)
        {
        }

        /// <summary>
        /// Always false, so no values from an earlier configuration are carried over.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            return false;
        }

        /// <summary>
        /// Does nothing for Spain.
        /// </summary>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        /// <summary>
        /// Nothing is removed, since this class holds no value marked as sensitive here.
        /// </summary>
        public void RemoveSensitiveData()
        {
        }
    }
}
