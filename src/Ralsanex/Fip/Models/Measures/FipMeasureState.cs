/*
 * Stages of a measure; NotSet and NoResults equal New, Completed and OkPerformed Complete.
 */
namespace Ralsanex.Fip.Models.Measures
{
    public enum FipMeasureState
    {
        New = 0,
        InProgress = 1,
        Dirty = 2,
        Refresh = 3,
        Complete = 4,
        NotSet = New,
        NoResults = New,
        Completed = Complete,
        OkPerformed = Complete
    }
}
