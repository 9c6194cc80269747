using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Verifactu;
using NorleZo.Fiscalisation.Implementation.Spain;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/spain")]
    [Authorize]
    public class ManagementController_Spain : BaseController
    {
        public ManagementController_Spain(ILogger<ManagementController_Spain> logger, ITrustedFiscalModuleService fiscalModuleCache)
            : base(logger, fiscalModuleCache)
        {
        }
        
        /// <summary>
        /// retrieve the ticketBai files.
        /// </summary>
        /// <param name="clientId">The id of the client</param>
        /// <param name="fromDate">Start date for exporting, date not include in export</param>
        /// <param name="tillDate">End date for exporting, date not include in export</param>
        /// <returns>Returns a ZIP file with all data of the fiscal module.</returns>
        [HttpGet]
        [Route("{clientId}/ticketBai")]
        [Route("{clientId}/verifactu")]
        [Produces("application/zip")]
        public FileStreamResult GetTicketBaiFiles([FromRoute] Guid clientId, DateTime? fromDate, DateTime? tillDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // Both the ticketBai and verifactu routes land here and return the same data. An empty
            // result is not rejected, unlike the per-document endpoints, so an empty archive can
            // be returned.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain))
            {
                return _CreateFileStreamResult(memoryStream =>
                {
                    fiscalModuleSpain.GetFilesSentToAuthority(memoryStream, fromDate, tillDate);
                });
            }
            
            throw new KeyNotFoundException("Client not found.");
        }

        /// <summary>
        /// Returns the ticket bai file with the request document number.
        /// </summary>
        /// <param name="clientId">The client.</param>
        /// <param name="documentNumber">the document number</param>
        [HttpGet]
        [Route("{clientId}/ticketBai/{documentNumber}")]
        public FileStreamResult GetTicketBaiFile([FromRoute] Guid clientId, [FromRoute] String documentNumber)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }
            // A document number is required here, but the verifactu variant below does not check
            // it.
            if (String.IsNullOrEmpty(documentNumber))
            {
                throw new ArgumentNullException(nameof(documentNumber));
            }


            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain))
            {
                return _CreateFileStreamResult(memoryStream =>
                {
                    // Only a count of zero is treated as not found. Any positive count is zipped
                    // into a single download.
                    int fileCount = fiscalModuleSpain.GetFilesSentToAuthority(memoryStream, documentNumber);
                    if (fileCount == 0)
                    {
                        throw new KeyNotFoundException("No data found.");
                    }
                });
            }
            
            throw new KeyNotFoundException("Client not found.");
        }
        
        /// <summary>
        /// Returns the verifactu file with the request document number.
        /// </summary>
        /// <param name="clientId">The client.</param>
        /// <param name="documentNumber">the document number</param>
        [HttpGet]
        [Route("{clientId}/verifactu/{documentNumber}")]
        public FileStreamResult GetVerifactuFile([FromRoute] Guid clientId, [FromRoute] String documentNumber)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain))
            {
                return _CreateFileStreamResult(memoryStream =>
                {
                    // This makes the same module call as GetTicketBaiFile, so both routes return
                    // identical content for a document number.
                    int fileCount = fiscalModuleSpain.GetFilesSentToAuthority(memoryStream, documentNumber);
                    if (fileCount == 0)
                    {
                        throw new KeyNotFoundException("No data found.");
                    }
                });
            }
            
            throw new KeyNotFoundException("Client not found.");
        }
        
        /// <summary>
        /// Returns the queued up files that are ready to be sent to the authority.
        /// </summary>
        /// <param name="clientId">The client.</param>
        [HttpGet]
        [Route("{clientId}/verifactu/get/queued")]
        public IEnumerable<String> GetQueuedFiles([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // The result is returned as produced by the module. An empty sequence is a normal
            // answer, not a 404.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain))
            {
                return fiscalModuleSpain.GetQueuedFiles();
            }
            
            throw new KeyNotFoundException("Client not found.");
        }
        
        /// <summary>
        /// Returns all data sent to the authority that resulted in an error response.
        /// </summary>
        /// <param name="clientId">The client.</param>
        [HttpGet]
        [Route("{clientId}/verifactu/get/error")]
        public IEnumerable<String> GetErrorFiles([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain))
            {
                return fiscalModuleSpain.GetErrorFiles();
            }
            
            throw new KeyNotFoundException("Client not found.");
        }
        
        /// <summary>
        /// Performs a search on the client with parameters passed. Returns all receipt headers that match the criteria in the search.
        /// </summary>
        /// <param name="clientId">The client.</param>
        [HttpPost]
        [Route("{clientId}/verifactu/search")]
        public ConsultaFactuSistemaFacturacionResponse SearchVerifactuReceipts([FromRoute] Guid clientId, [FromBody] VerifactuSearchViewModel searchParameters)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // The search body is forwarded without validation here. A null body reaches
            // SearchVerifactuReceipts unchanged.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSpain fiscalModuleSpain))
            {
                return fiscalModuleSpain.SearchVerifactuReceipts(searchParameters);
            }
            
            throw new KeyNotFoundException("Client not found.");
        }

        private FileStreamResult _CreateFileStreamResult(Action<MemoryStream> streamAction)
        {
            if (streamAction == null)
            {
                throw new ArgumentNullException(nameof(streamAction));
            }

            MemoryStream memoryStream = new MemoryStream();
            streamAction(memoryStream);

            // The stream is rewound after writing. Every download is named "ticketBai.zip", even
            // on the verifactu routes.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return new FileStreamResult(memoryStream, "application/zip")
            {
                FileDownloadName = "ticketBai.zip"
            };
        }
    }
}
