/*
 * Builds a user message from the measured polarity and appends the text for the expected polarity.
 * A measured value other than A, B or C keeps the non-standard polarity text. An expected value
 * other than A, B or C appends nothing.
 */
using Ralsanex.Fip.Models.Fip;

// ReSharper disable CheckNamespace
namespace Ralsanex.Fip.Models.Measures
{
    using Ralsanex.Fip.Resources.Properties.Fip;

    public static class MeasureConnectorExtensions
    {
        public static string GetPolarityResults(this MeasureConnector connector)
        {
            var message = Resources.NonStandardPolarity;
            switch (connector.Polarity)
            {
                case Polarity.A:
                    message = Resources.PolarityA;
                    break;

                case Polarity.B:
                    message = Resources.PolarityB;
                    break;

                case Polarity.C:
                    message = Resources.PolarityC;
                    break;

            }

            switch (connector.PolarityExpected)
            {
                case Polarity.A:
                    message += Resources.ExpectedPolarityA;
                    break;

                case Polarity.B:
                    message += Resources.ExpectedPolarityB;
                    break;

                case Polarity.C:
                    message += Resources.ExpectedPolarityC;
                    break;

            }

            return message;
        }
    }
}
