/*
 * Builds one three-column grid row that shows an imperfection result's criterion, threshold and
 * count, and colours the count cell by pass or fail. All the work happens in the constructor,
 * which sizes the columns from the shared static star weights, fills three centred labels and
 * places them left to right in row 0.
 */
using System.Globalization;
using Xamarin.Forms;

using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.Ui.Views.Result
{
    class CriterionView : Grid
    {
        #region Public properties
        /// <summary>
        /// Static and mutable, so these weights are shared by every row and only affect rows built
        /// after a change. They are star weights: 0.54 + 0.26 + 0.2 = 1.0, so each is the column's
        /// share of the row width.
        /// </summary>
        public static float CriteriaColumnWidthPercentage = 0.54f;
        public static float ThresholdColumnWidthPercentage = 0.26f;
        public static float CountColumnWidthPercentage = 0.2f;
        #endregion Public properties

        #region Public Constructors
        public CriterionView(ImperfectionResult imperfection, bool isActivated)
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(CriteriaColumnWidthPercentage, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ThresholdColumnWidthPercentage, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(CountColumnWidthPercentage, GridUnitType.Star) });

            // Phones use the Micro font size and every other idiom uses Small, so all three labels
            // scale together.
            NamedSize namedSize = Device.Idiom == TargetIdiom.Phone ? NamedSize.Micro : NamedSize.Small;
            Label criterionLabel = new Label
            {
                FontSize = Device.GetNamedSize(namedSize, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Styles.ValueColor,
                Text = imperfection.Criterion
            };
            Label thresholdLabel = new Label
            {
                FontSize = Device.GetNamedSize(namedSize, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Styles.ValueColor,
                Text = imperfection.Threshold
            };
            // A negative count means no value, and the NoValue resource is shown instead. Example:
            // a Count of -1 shows NoValue, and 0 shows "0". The invariant culture keeps the digits
            // the same in every locale.
            Label countLabel = new Label
            {
                FontSize = Device.GetNamedSize(namedSize, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = imperfection.Count >= 0 ? imperfection.Count.ToString(CultureInfo.InvariantCulture) : Ralsanex.Fip.Resources.Properties.Fip.Resources.NoValue
            };

            // The count is only coloured when the row is activated. A pass gives PassColor text,
            // and a fail gives white text on a FailColor background. When the row is not activated
            // the text is black, whatever Pass holds.
            if (isActivated)
            {
                if (imperfection.Pass)
                {
                    countLabel.TextColor = Styles.PassColor;
                }
                else
                {
                    countLabel.BackgroundColor = Styles.FailColor;
                    countLabel.TextColor = Color.White;
                }
            }
            else
            {
                countLabel.TextColor = Color.Black;
            }

            // The column indexes 0 to 2 match the three column definitions added above.
            Children.Add(criterionLabel, 0, 0);
            Children.Add(thresholdLabel, 1, 0);
            Children.Add(countLabel, 2, 0);
        }
        #endregion Public Constructors
    }
}
