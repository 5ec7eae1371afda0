using Ralsanex.Fip.ViewModels;

namespace FipApp.States
{
    /// <summary>
    /// Observes the changes of the application states.
    /// </summary>
    interface IStatesObserver : IObserver<ApplicationStates>
    {
    }
}
