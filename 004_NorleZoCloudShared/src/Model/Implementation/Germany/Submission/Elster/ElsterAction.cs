/*
 * Two submission actions numbered from 1, so the default 0 matches neither.
 */
namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster
{
    public enum ElsterAction
    {
        CreateSubmission = 1,
        TriggerTransmission = 2
    }
}
