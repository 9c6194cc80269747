/*
 * Test and live targets, valued 1 and 2; the default 0 names neither.
 */
namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission
{
    public enum SubmissionEnvironment
    {
        TEST = 1,
        LIVE = 2
    }
}
