/*
 * Turns an AnalysisSensitivityMode bound from a view model into its display text by way of the
 * AsString extension; text cannot be turned back into a mode.
 */
using System;
using System.Globalization;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities.BindingConverters
{
    /// <summary>
    /// A value converter from the analysis sensitivity mode into a string.
    /// </summary>
    [ContentProperty("Text")]
    class AnalysisSensitivityModeConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            // The unboxing cast needs a boxed AnalysisSensitivityMode; a null value throws here.
            var analysisSensitivityMode = (AnalysisSensitivityMode)value;
            return analysisSensitivityMode.AsString();
        }

        public object ConvertBack(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
