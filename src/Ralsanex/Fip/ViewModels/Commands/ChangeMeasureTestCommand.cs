/*
 * Applies a measure passed as the command parameter to the current test. If the current test is a
 * TestFlowTest, the measure is swapped into it and the selected test is refreshed. Otherwise a new
 * SavedMeasureTest is built from the measure and made the current test.
 */
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ChangeMeasureTestCommand : DelegateCommand
    {
        private readonly TestsSubject _testsSubject;
        
        public ChangeMeasureTestCommand(TestsSubject testsSubject) : base()
        {
            _testsSubject = testsSubject;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Any parameter that is not an ICmaxMeasure, including null, makes Execute return
            // without changing anything.
            var measure = parameter as ICmaxMeasure;
            if (measure == null)
                return;

            var flowTest = _testsSubject.MeasureTest as TestFlowTest;
            if (flowTest != null)
            {
                flowTest.ChangeMeasure(measure);
                _testsSubject.ChangeSelectedTest(false);
            }
            else
            {
                var test = new SavedMeasureTest(measure);
                _testsSubject.ChangeMeasureTest(test, true);
            }
        }
    }
}
