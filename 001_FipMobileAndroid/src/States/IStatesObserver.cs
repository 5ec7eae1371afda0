using Ralsanex.Fip.ViewModels;

namespace FipApp.States
{
    /// <summary>
    /// Observer of the application states, called by <see cref="ApplicationStatesSubject"/> on each change.
    /// </summary>
    interface IStatesObserver : IObserver<ApplicationStates>
    {
    }
}
