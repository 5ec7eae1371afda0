/*
 * Two-valued completion flag; NotCompleted is zero, so it is the default.
 */
namespace FipApp.TestFlow
{
    public enum CompletionStatus
    {
        NotCompleted = 0,
        Completed = 1
    }
}
