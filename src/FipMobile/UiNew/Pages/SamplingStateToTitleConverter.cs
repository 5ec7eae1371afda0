/*
 * One-way binding converter that turns an ApplicationState into the title text for the page,
 * grouping states that share a title and returning an empty string for any state it does not list.
 */
using System;
using System.Globalization;
using FipApp.States;
using FipMobile.Ui.Converters;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class SamplingStateToTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casting a null or non-ApplicationState value throws here.
            switch ((ApplicationState) value)
            {
                case ApplicationState.Disconnected:
                    return Resources.FiberInspectionProbe;
                case ApplicationState.ConnectionInProgress:
                case ApplicationState.FirmwareUpdateInProgress:
                    return Resources.ProbeConnectionTitle;
                case ApplicationState.LiveVideo:
                    return Resources.LiveVideo;
                case ApplicationState.CaptureInProgress:
                case ApplicationState.AnalysisInProgress:
                    // Capture and analysis in progress share one title, the processing text
                    // followed by an ellipsis.
                    return $"{Resources.Processing}...";
                case ApplicationState.Capture:
                    return Resources.ImageCapture;
                case ApplicationState.Measure:
                    return Resources.PMResultMeasurement;
            }
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Titles cannot be turned back into states, so only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
