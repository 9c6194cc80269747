/*
 * Carries a single submission GUID, with no other data or logic.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster
{
    public class DataCreateSubmission
    {
        public Guid SubmissionId { get; set; }
    }
}
