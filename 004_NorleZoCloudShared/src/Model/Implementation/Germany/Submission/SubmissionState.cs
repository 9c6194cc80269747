/*
 * Lists the states a submission can be in, numbered 1 to 14 so the default 0 is no member. Failure
 * states (3, 4, 7, 11), cancellation (13) and ERROR (14) sit beside the success states.
 */
namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission
{
    public enum SubmissionState
    {
        CREATED = 1,
        VALIDATION_TRIGGERED = 2,
        INTERNAL_VALIDATION_FAILED = 3,
        EXTERNAL_VALIDATION_FAILED = 4,
        VALIDATION_SUCCEEDED = 5,
        XML_GENERATION_SUCCEEDED = 6,
        XML_GENERATION_FAILED = 7,
        READY_FOR_TRANSMISSION = 8,
        TRANSMISSION_PENDING = 9,
        TRANSMISSION_IN_PROGRESS = 10,
        TRANSMISSION_FAILED = 11,
        TRANSMISSION_SUCCEEDED = 12,
        TRANSMISSION_CANCELLED = 13,
        ERROR = 14
    }
}
