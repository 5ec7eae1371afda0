/*
 * Switches CurrentImage between the selected fiber's result image and its capture image on each
 * execution. It subscribes to the measure info's PropertyChanged in the constructor and raises
 * CanExecuteChanged when the connector changes. Availability depends on the connector's selected
 * fiber having a result image.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ToggleCurrentImageCommand : DelegateCommand
    {
        public ICmaxDrawable CurrentImage { get; set; }

        private readonly IMeasureInfo _measureInfo;

        public ToggleCurrentImageCommand(IMeasureInfo measureInfo)
        {
            _measureInfo = measureInfo;
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        public override bool CanExecute(object parameter)
        {
            var mpoFiber = _measureInfo.Connector.GetSelectedFiber();
            return (mpoFiber != null && mpoFiber.ImageResult != null);
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var mpoFiber = _measureInfo.Connector.GetSelectedFiber();
            // When CurrentImage is the result image, it becomes the capture image. Anything else,
            // including null or an image from another fiber, becomes the result image.
            CurrentImage = (mpoFiber.ImageResult == CurrentImage)
                               ? mpoFiber.ImageCapture
                               : mpoFiber.ImageResult;
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a connector change triggers a re-query, because the selected fiber comes from
            // the connector.
            if (e.PropertyName == MeasureInfoBase.PropertyConnector)
                RaiseCanExecuteChanged();
        }
    }
}
