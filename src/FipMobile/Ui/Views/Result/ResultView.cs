/*
 * Builds the measurement result screen from the result the view model returns. A missing result or
 * a failed analysis shows a centered message, and any other result becomes a grid: a header row of
 * column titles, then one ZoneView row per zone that has scratch or defect analysis enabled.
 * Landscape shows a zones column plus separate scratch and defect columns. Portrait shows only the
 * zones column and a scratches column, and ZoneView stacks defects underneath the scratches. The
 * header uses the same star proportions as ZoneView, so header and zone columns line up.
 */
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels;
using Xamarin.Forms;

namespace FipMobile.Ui.Views.Result
{
    internal class ResultView : ContentView
    {
        public ResultView(ResultViewModel viewModel, bool landscape)
        {
            MeasureResult result = viewModel.GetResult();
            // A null result is checked before AnalysisError. A failed analysis shows an error
            // message rather than a partly filled grid.
            if (result != null)
            {
                if (result.AnalysisError)
                {
                    Content = GetMessageView(global::Ralsanex.Fip.Resources.Properties.Fip.Resources.AnalysisFailedErrorMessage);
                }
                else
                {
                    Content = GetInspectionResultGrid(result, landscape);
                }
            }
            else
            {
                Content = GetMessageView(global::Ralsanex.Fip.Resources.Properties.Fip.Resources.NoAnalysisResults);
            }
        }

        Grid GetInspectionResultGrid(MeasureResult result, bool landscape)
        {
            // A single star column spans the full width. Row 0 holds the header, and the zone rows
            // follow from row 1.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var resultGrid = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var criterionGrid = new Grid();
            // Landscape splits into 0.18, 0.41 and 0.41 stars, so the two criteria columns are
            // equal. Portrait splits 0.25 and 0.75, leaving one criteria column. ZoneView repeats
            // these values.
            if (landscape)
            {
                criterionGrid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(0.18, GridUnitType.Star) });
                criterionGrid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(0.41, GridUnitType.Star) });
                criterionGrid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(0.41, GridUnitType.Star) });
            }
            else
            {
                criterionGrid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) });
                criterionGrid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(0.75, GridUnitType.Star) });
            }

            var zonesLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = FipResources.Get("Zones"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Styles.DORLEREXLightBlue
            };

            // Both orientations top-align the label. Landscape keeps the medium size but switches
            // to the medium blue used by the landscape criteria titles, while portrait shrinks it
            // to small and keeps light blue.
            if (landscape)
            {
                zonesLabel.VerticalTextAlignment = TextAlignment.Start;
                zonesLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                zonesLabel.TextColor = Styles.DORLEREXMediumBlue;
            }
            else
            {
                zonesLabel.VerticalTextAlignment = TextAlignment.Start;
                zonesLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }

            criterionGrid.Children.Add(zonesLabel, 0, 0);

            Grid scratches = GetResultCriteria(landscape, FipResources.Get("Scratches"));
            criterionGrid.Children.Add(scratches, 1, 0);

            // The defects header is added only in landscape, which is the only orientation with a
            // third column.
            if (landscape)
            {
                Grid defects = GetResultCriteria(landscape, FipResources.Get("Defects"));
                criterionGrid.Children.Add(defects, 2, 0);
            }

            resultGrid.Children.Add(criterionGrid);
            resultGrid.Children.Add(Styles.CreateSeparator());

            grid.Children.Add(resultGrid, 0, 0);

            // The row index advances only when a zone is added. For zones A (scratches on), B
            // (both analyses off) and C (defects on), A goes to row 1 and C to row 2, and B leaves
            // no gap.
            int rows = 1;
            foreach (ZoneResult zone in result.Zones)
            {
                var resultSublayout = new StackLayout();
                var zoneView = new ZoneView(zone, landscape);
                if (zone.IsDefectsAnalysisActive || zone.IsScratchesAnalysisActive)
                {
                    resultSublayout.Children.Add(zoneView);
                    resultSublayout.Children.Add(Styles.CreateSeparator());

                    grid.Children.Add(resultSublayout, 0, rows++);
                }
            }

            return grid;
        }

        /// <summary>
        /// Builds one criteria header as three columns sized by the CriterionView width constants.
        /// In landscape, a title sits on row 0 and the column labels on row 1. In portrait there is
        /// no title and the labels sit on row 0.
        /// </summary>
        Grid GetResultCriteria(bool landscape, string title)
        {
            var criteriaGrid = new Grid();

            criteriaGrid.ColumnDefinitions.Add(
                new ColumnDefinition { Width = new GridLength(CriterionView.CriteriaColumnWidthPercentage, GridUnitType.Star) });
            criteriaGrid.ColumnDefinitions.Add(
                new ColumnDefinition { Width = new GridLength(CriterionView.ThresholdColumnWidthPercentage, GridUnitType.Star) });
            criteriaGrid.ColumnDefinitions.Add(
                new ColumnDefinition { Width = new GridLength(CriterionView.CountColumnWidthPercentage, GridUnitType.Star) });

            if (landscape)
            {
                Label titleLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    Text = title,
                    TextColor = Styles.DORLEREXMediumBlue
                };
                // Column 0 to 3 and row 0 to 1 make the title span all three columns of the first
                // row.
                criteriaGrid.Children.Add(titleLabel, 0, 3, 0, 1);
            }

            Label criteriaLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Text = FipResources.Get("Criteria"),
                TextColor = Styles.DORLEREXLightBlue,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap

            };
            
            if (landscape)
            {
                criteriaGrid.Children.Add(criteriaLabel, 0, 1);
            }
            else
            {
                criteriaGrid.Children.Add(criteriaLabel, 0, 0);
            }

            Label thresholdLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Text = Device.Idiom == TargetIdiom.Phone ? FipResources.Get("ThresholdsAbreviation") : FipResources.Get("Thresholds"),
                TextColor = Styles.DORLEREXLightBlue,
                VerticalTextAlignment = TextAlignment.Start
            };
            if (landscape)
            {
                criteriaGrid.Children.Add(thresholdLabel, 1, 1);
            }
            else
            {
                criteriaGrid.Children.Add(thresholdLabel, 1, 0);
            }

            Label countLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Text = Device.Idiom == TargetIdiom.Phone ? FipResources.Get("CountAbreviation") : FipResources.Get("Count"),
                TextColor = Styles.DORLEREXLightBlue,
                VerticalTextAlignment = TextAlignment.Start
            };
            if (landscape)
            {
                criteriaGrid.Children.Add(countLabel, 2, 1);
            }
            else
            {
                criteriaGrid.Children.Add(countLabel, 2, 0);
            }

            return criteriaGrid;
        }

        /// <summary>
        /// One star row and one star column make a cell that fills the view, and the label's Center
        /// options put the message in the middle of it.
        /// </summary>
        View GetMessageView(string message)
        {
            var layout = new Grid();
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var label = new Label
            {
                Text = message,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            layout.Children.Add(label);
            return layout;
        }
    }
}
