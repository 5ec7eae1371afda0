/*
 * Command that switches to the last measurement's result and is labelled with the ViewResult
 * resource. It can run only while a measurement test exists, and running it calls
 * ChangeSelectedTest with false on the shared tests subject.
 */
using FipApp.Commands;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Services;

namespace Ralsanex.Fip.ViewModels.Commands
{
    internal class GoToLastMeasurementCommand : ChangeStateCommand
    {
        public GoToLastMeasurementCommand(TestsBinder testsBinder, IConnectionService connectionService) : base(testsBinder,
            connectionService, Ralsanex.Fip.Resources.Properties.Fip.Resources.ViewResult)
        {
        }

        protected override bool CanExecute()
        {
            return TestsBinder.TestsSubject.MeasureTest != null;
        }

        protected override void Execute()
        {
            TestsBinder.TestsSubject.ChangeSelectedTest(false);
        }
    }
}
