/*
 * Names six secondary states; None is zero, the default value.
 */
namespace FipApp.States
{
    public enum ApplicationSecondaryState
    {
        None = 0,
        Connecting = 1,
        Detecting = 2,
        Sharing = 3,
        Sleeping = 4,
        Waking = 5
    }
}
