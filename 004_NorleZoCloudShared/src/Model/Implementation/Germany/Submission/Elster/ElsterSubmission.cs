/*
 * Maps rows of Germany.ElsterSubmission, keyed by SubmissionId, holding the store, environment,
 * state, a data string and an error description.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster
{
    [Table(tableName: "ElsterSubmission", schemaName: "Germany")]
    public class ElsterSubmission
    {
        [Key]
        public Guid SubmissionId { get; set; }

        public Guid StoreId { get; set; }


        public SubmissionEnvironment Environment { get; set; }

        public SubmissionState State { get; set; }

        public string Data { get; set; }

        public string ErrorDescription { get; set; }
    
        /// <summary>
        /// All four dates are nullable, so a row can exist without a timestamp for creation, error,
        /// generation or transmission.
        /// </summary>
        public DateTimeOffset? DateCreated { get; set; }

        public DateTimeOffset? DateError { get; set; }

        public DateTimeOffset? DateGenerated { get; set; }

        public DateTimeOffset? DateTransmitted { get; set; }
    }
}
