/*
 * Builds the HTML fragment that describes one measurement: its file name, pass/fail verdict,
 * selected test configuration and identification fields, in that order. Each line is a bold label
 * followed by its value and a line break.
 */
using System;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Base;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.Utilities
{
    public class EmailFormatter
    {
        /// <summary>
        /// Returns the empty string for a null measure. A measure with no verdict gets no
        /// inspection line, and one without a named test configuration gets no configuration lines.
        /// </summary>
        public static String CreateHtmlContent(ICmaxMeasure measure)
        {
            if (measure == null)
                return String.Empty;

            string fieldsString = String.Empty;
            string result = String.Empty;
            // A true verdict becomes the upper-cased Pass text and false the Fail text; a null
            // verdict leaves result empty.
            var verdict = measure.Result.ToNullableVerdict();
            if (verdict != null)
            {
                result = (verdict == true) ? FipResources.Get("Pass") : FipResources.Get("Fail");
                result = result.ToUpper();
            }
            var testConfigString = CreateTestConfigHtml(measure);

            if (measure.Identification != null)
            {
                foreach (var identificationField in measure.Identification.GetAllFields())
                {
                    // Empty fields and the custom file name field are left out.
                    if (identificationField.IsNoneOrEmpty() || identificationField.Id == (int)IdentificationEnum.CustomFileName)
                        continue;

                    var identificationFieldTitle = identificationField.Name;
                    // A custom field with a non-empty identifier uses that identifier as its label
                    // instead of Name.
                    if (identificationField.CustomField && !String.IsNullOrEmpty(identificationField.CustomIdentifier))
                        identificationFieldTitle = identificationField.CustomIdentifier;
                    fieldsString += CreateDiv("<b>" + identificationFieldTitle + ": </b>" + identificationField.Value);
                }
            }
            // Only the bare file name is shown: a path ending in test.cmax2 appears as test.
            var resultString = "<div style=\"text-align:justify\">" + "<b>" + FipResources.Get("Filename") + ": </b>" + System.IO.Path.GetFileNameWithoutExtension(measure.FileName) + "</div>";
            if (result != String.Empty)
                resultString += CreateDiv("<b>" + FipResources.Get("Inspection") + ": </b>" + result);
            
            if (testConfigString != String.Empty)
                resultString += testConfigString;

            resultString += fieldsString;
            return resultString;
        }

        /// <summary>
        /// Returns five lines (configuration name, mode, polish, sensitivity and cladding). Returns
        /// the empty string when no configuration is selected or its name is empty.
        /// TestConfigurations must not be null.
        /// </summary>
        private static String CreateTestConfigHtml(ICmaxMeasure measure)
        {
            if (measure == null)
                return string.Empty;

            var testConfig = measure.TestConfigurations.SelectedTestConfig;
            if (testConfig == null ||
                String.IsNullOrEmpty(testConfig.Name))
                return string.Empty;

            string textConfigDiv = CreateDiv("<b>" + FipResources.Get("TestConfiguration") + ": </b>"
                                             + testConfig.Name);
            textConfigDiv += CreateDiv("<b>" + FipResources.Get("FiberType") + " </b>"
                                             + testConfig.Mode.AsString());
            textConfigDiv += CreateDiv("<b>" + FipResources.Get("PolishingType") + " </b>"
                                             + testConfig.Polish.AsString());
            textConfigDiv += CreateDiv("<b>" + FipResources.Get("AnalysisMode") + " </b>"
                                             + testConfig.Sensitivity.AsString());
            // The cladding value is formatted with the CladdingFormat resource string.
            textConfigDiv += CreateDiv("<b>" + FipResources.Get("CladdingDiameter") + " </b>"
                                             + string.Format(BaseResources.Get("CladdingFormat"), testConfig.Cladding));
            return textConfigDiv;
        }

        /// <summary>
        /// Appends a line break rather than wrapping the content in a div element.
        /// </summary>
        static String CreateDiv(String content)
        {
            return (content + "<br>");
        }
    }
}
