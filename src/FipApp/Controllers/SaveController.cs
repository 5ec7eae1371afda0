/*
 * Wraps the base save workflow with application state changes: SaveInProgress is set before the
 * base save starts, and Measure after it completes.
 */
using FipApp.States;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.Capture;

namespace FipApp.Controllers
{
    internal class SaveController : SaveTestHelper
    {
        private readonly ApplicationStatesSubject _applicationStates;

        public SaveController(TestsSubject testsSubject, CommandFactory commandFactory, ApplicationStatesSubject applicationStates)
            : base(testsSubject, commandFactory)
        {
            _applicationStates = applicationStates;
        }

        protected override void SaveStart()
        {
            // Because CommandsController keeps save commands valid in SaveInProgress, they remain
            // available while the base save runs.
            _applicationStates.SetApplicationState(ApplicationState.SaveInProgress);
            base.SaveStart();
        }

        protected override void SaveComplete()
        {
            base.SaveComplete();
            // A completed save always returns the application to Measure, not Capture.
            _applicationStates.SetApplicationState(ApplicationState.Measure);
        }
    }
}
