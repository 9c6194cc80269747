/*
 * Builds the header for the next document by continuing the counters and hash chain recorded in
 * the stick's last document info. The document's book date sets the header time, and its hash is
 * stored as the current hash. Which per-day receipt counter is filled depends on the stored
 * document type.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania;
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;

public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable
{

    /// <summary>
    /// Every number is the stored counter plus one, so a stored GeneralDocNumber of 41 yields
    /// documentNumber 42.
    /// </summary>
    public static DocumentHeader GetNextDocumentHeader(Document document, SmDocumentInfoBase stickDocumentInfo, string locationId, ClientConfigurationLithuania clientConfig, ILogger logger)
    {
        var documentHash = GetHashForDocument(document);

        var now = document.BookDate.LocalDateTime;
        now = _RemoveTicks(now);
        var header = new DocumentHeader
        {
            documentDateTime = now,
            documentNumber = stickDocumentInfo.GeneralDocNumber + 1,
            specificDocumentTypeNumber = new SpecificDocumentTypeNumber
            {
				fiscalDayNumber = stickDocumentInfo.FiscalDayNumber + 1
            },
            documentHash = documentHash,
            location = new Location
            {
                locationUID = locationId
            }
        };

        // A stored hash of only zero bytes counts as no previous document, so the header chains to
        // this document's own hash instead.
        header.previousDocumentHash = stickDocumentInfo.Hash.Any(c => c != 0x00) ? stickDocumentInfo.Hash : documentHash;
		
		// Fiscal and non-fiscal types each set their own per-day counter and its Specified flag, Z
		// reports set neither, and any other type throws.
		switch (stickDocumentInfo.IekaDocumentType)
		{
			case IekaDocumentType.FiscalDocument:
				header.specificDocumentTypeNumber.receiptNumberInFiscalDay = stickDocumentInfo.DocNumber+1;
				header.specificDocumentTypeNumber.receiptNumberInFiscalDaySpecified = true;
				break;
			case IekaDocumentType.NonFiscalDocument:
				header.specificDocumentTypeNumber.nonFiscalDocumentNumberInFiscalDay = stickDocumentInfo.DocNumber + 1;
				header.specificDocumentTypeNumber.nonFiscalDocumentNumberInFiscalDaySpecified = true;
				break;
			case IekaDocumentType.ZReport:
				break;
			default:
				throw new NotImplementedException($"IekaDocumentType ({stickDocumentInfo.IekaDocumentType}) not implemented!");
		}

		return header;
    }
}
