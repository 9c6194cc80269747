/*
 * Holds only a submission GUID, in the same shape as DataCreateSubmission.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster
{
    public class DataTriggerTransmission
    {
        public Guid SubmissionId { get; set; }
    }
}
