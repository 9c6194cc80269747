/*
 * Runs the shared generation and keeps each finished report in memory, with its number and total
 * count, instead of writing it to a stream.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class SaftCollectionGenerator<TResult> : BaseSaftGenerator<TResult>, ISaftCollectionGenerator<TResult> where TResult : new()
    {
        private readonly List<SaftResult<TResult>> _result = new List<SaftResult<TResult>>();

        public SaftCollectionGenerator(ISaftDocumentRepository documentRepository, ISaftAuditLogRepository logRepository,
            ISaftDataExtractor dataExtractor, ISaftMapper<TResult> mapper, ISaftWorkflowManager saftWorkflowManager)
            : base(documentRepository, logRepository, dataExtractor, mapper, saftWorkflowManager)
        {
        }

        /// <summary>
        /// The list is never cleared, so a second call appends to the reports of the first and
        /// returns the same list instance.
        /// </summary>
        public List<SaftResult<TResult>> WriteSaftReport()
        {
            GenerateSaftReports();
            return _result;
        }

        /// <summary>
        /// Called once per file by the base class, with fileNum giving the report's position.
        /// </summary>
        protected override void WriteReport(TResult report, int fileNum, int totalCount)
        {
            var res = new SaftResult<TResult>
            {
                ReportNumber = fileNum,
                SaftReport = report,
                TotalCount = totalCount,
            };
            _result.Add(res);
        }
        
    }
}
