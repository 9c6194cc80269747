/*
 * Stores ELSTER submissions by Guid: it creates, reads and updates the submission record, and
 * reads or replaces its files as byte arrays keyed by submission ID and a file-type string.
 */
using NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster;
using System;

namespace NorleZo.Cloud.Shared.Provider
{
    public interface IElsterDataProvider
    {
        ElsterSubmission GetElsterSubmission(Guid submissionId);
        void CreateElsterSubmission(ElsterSubmission elsterSubmission);
        void UpdateElsterSubmission(ElsterSubmission elsterSubmission);
        byte[] GetElsterSubmissionFile(Guid submissionId, string fileType);
        void UpdateElsterSubmissionFile(Guid submissionId, string fileType, byte[] file);
    }
}
