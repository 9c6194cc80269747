using System.Collections.Generic;
using System.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Portugal
{
    /// <summary>
    /// Maps a stored document to the SAF-T document type code. The fiscal client and configuration
    /// only matter for tickets and receipts; every other type depends on DocumentType alone.
    /// </summary>
    public static class PortugalDocumentTypeMapper
    {   
        /// <summary>
        /// Mapeador de tipos de documento para ATDocType
        /// </summary>
        /// <param name="fiscalClient">Fiscal Client</param>
        /// <param name="clientConfiguration">ClientConfigurationPortugal</param>
        /// <param name="document">Document</param>
        /// <returns>The mapped document type value. Empty string if not matched.</returns>
        public static string MapDocumentType(Document document, FiscalClient fiscalClient, ClientConfigurationPortugal clientConfiguration)
        {
            switch (document.DocumentType)
            {
                case DocumentType.DeliveryNote:   
                    return "GT"; // 3 - Guias de transporte
                
                case DocumentType.PaymentNote:   
                    return "CM"; // D - Cobrança Emitida
                
                case DocumentType.TrainingReceipt:   
                    return "NE"; // J - Nota de Entrega
                
                case DocumentType.OrderReceipt:   
                    return "OU"; // Diversos - Outros Documentos Internos
                
                case DocumentType.ProformaInvoice:   
                    return "PF"; // A - Factura Pró-forma
                
                // Under the cash VAT scheme a ticket invoice becomes "RC", otherwise "RG".
                case DocumentType.TicketInvoice:
                    if(clientConfiguration.CashVatSchemaApplied)
                    {
                        return "RC"; // 6 - Recibo Emitido no âmbito do Regime de Caixa
                    }
                    return "RG"; // 5 - Outros Recibos

                case DocumentType.Receipt:
                case DocumentType.Invoice:
                    return _MapInvoice(document, fiscalClient); // FR - Documento de venda
                
                // Unmapped types yield an empty string, not an exception, so callers must treat
                // empty as "no code".
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Order matters: the cancellation check runs first, so a cancelled Receipt or Invoice is
        /// always "NC" whatever its amount or sector.
        /// </summary>
        private static string _MapInvoice(Document document, FiscalClient fiscalClient)
        {
            if (document.CancellationDocument)
            {
                return "NC"; // 1 - 	Nota de Crédito
            }

            if (document.DocumentType == DocumentType.Invoice)
            {
                return "FT"; // A - Fatura
            }

            // A missing business sector falls back to the enum default, which counts as non-Dining
            // unless that default is Dining.
            var businessSector = fiscalClient.BusinessSector.GetValueOrDefault();

            var itemPositions = document.GetItemPositions();
            // The name aside, this is true when any line is an Article, and any such receipt above
            // 100 becomes "FR" regardless of sector.
            var hasItemsBelowMbwayMinimalAmount = itemPositions.Any(l => l.ItemType.GetValueOrDefault() == ItemType.Article);
            var documentGrossValue = itemPositions.Sum(l => l.GrossValue);
            var isDocumentClientBusiness = document.Partner != null && document.Partner.IsBusiness.GetValueOrDefault();

            // The gross total is summed over item positions only. A total of 100 or less is always
            // "FS", even for business partners; 100.01 falls through to the rules below.
            if (documentGrossValue <= 100)
            {
                return "FS"; //Fatura Simplificada
            }

            if (hasItemsBelowMbwayMinimalAmount)
            {
                return "FR"; // Fatura-Recibo    
            }

            // Only a Dining receipt between 100 and 1000, with no Article lines and no business
            // partner, stays "FS"; for example 500 in Dining for a private partner gives "FS", and
            // 1000.01 gives "FR".
            if (businessSector != BusinessSector.Dining || isDocumentClientBusiness || documentGrossValue > 1000)
            {
                return "FR"; // Fatura-Recibo
            }

            return "FS"; //Fatura Simplificada
        }
    }
}
