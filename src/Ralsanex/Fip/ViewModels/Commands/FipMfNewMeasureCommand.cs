/*
 * Offers starting a new MF measure only while the measure info has a measure to process; every
 * property change on the measure info refreshes that state. Execute runs the
 * ask-to-save-dirty-measure command with a handler that ignores the answer, so what happens next
 * rests on that command.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Fip.Models.UserMessages;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class FipMfNewMeasureCommand: ValidStateCommand
    {
        private readonly TestsSubject _testsSubject;
        private readonly IMeasureInfo _measureInfo;
        private readonly AskToSaveDirtyMeasureAndSaveCommand _askToSaveDirtyMeasureAndSaveCommand;
        private SelectableMpoConnectorViewModel _selectableMpoConnectorViewModel;

        public FipMfNewMeasureCommand(TestsSubject testsSubject, IMeasureInfo measureInfo, AskToSaveDirtyMeasureAndSaveCommand saveDirtyMeasureCommand, SelectableMpoConnectorViewModel selectableMpoConnectorViewModel)
        {
            _testsSubject = testsSubject;
            _measureInfo = measureInfo;
            _askToSaveDirtyMeasureAndSaveCommand = saveDirtyMeasureCommand;
            _selectableMpoConnectorViewModel = selectableMpoConnectorViewModel;
            // Unsubscribed in Dispose; otherwise the measure info's event would keep this command
            // alive.
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        public override void Dispose()
        {
            _measureInfo.PropertyChanged -= MeasureInfoOnPropertyChanged;
            base.Dispose();
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshState();
        }

        protected override void EnableState()
        {
            Enabled = _measureInfo.HasMeasureToProcess();
        }

        public override void Execute(object parameter)
        {
            // The handler is replaced on each run, so an earlier caller's handler is no longer
            // invoked.
            _askToSaveDirtyMeasureAndSaveCommand.OnAnswer = answer => { };
            _askToSaveDirtyMeasureAndSaveCommand.Execute(null);
        }
    }
}
