/*
 * Renders one zone of a measurement result as a grid row that lines up with the header built by
 * ResultView. Column 0 shows the zone's abbreviated name and sizes. The scratch results follow as
 * CriterionView entries, and so do the defect results. In landscape, defects go in their own third
 * column. In portrait, defects stack under the scratches in column 1, and each group gets an
 * italic title. When an analysis is disabled, only the first entry of its array is shown, with the
 * disabled flag passed on.
 */
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.Ui.Views.Result
{
    class ZoneView : Grid
    {
        public ZoneView(ZoneResult zone, bool landscape)
        {
            RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });

            // These star proportions must match those of the criterion header in ResultView, or
            // the zone cells drift away from their headings.
            if (landscape)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength (0.18, GridUnitType.Star) });
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength (0.41, GridUnitType.Star) });
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength (0.41, GridUnitType.Star) });
            }
            else
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength (0.25, GridUnitType.Star) });
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength (0.75, GridUnitType.Star) });
            }

            var zoneLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Label acronyme = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = zone.AbreviatedName,
                TextColor = Styles.DORLEREXLightBlue
            };

            // Zone sizes use micro text on phones and small text elsewhere, so the dimensions fit
            // in the narrow first column.
            NamedSize fontSize = NamedSize.Small;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontSize = NamedSize.Micro;
            }
            Label sizes = new Label
            {
                FontSize = Device.GetNamedSize(fontSize, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = zone.ZoneSizes
            };

            zoneLayout.Children.Add(acronyme);
            zoneLayout.Children.Add(sizes);


            Children.Add(zoneLayout, 0, 0);

            var scratchesParentLayout = new StackLayout();
            var scratchesLayout = new StackLayout
            {
                Spacing = 0
            };

            // Portrait lacks per-column headers, so each group gets its own italic title. The
            // separator under it is added only when the array has entries.
            if (!landscape)
            {
                Label scratchesLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.Italic,
                    Text = FipResources.Get("Scratches"),
                    TextColor = Styles.DORLEREXLightBlue
                };
                scratchesLayout.Children.Add(scratchesLabel);

                if (zone.Scratches.Length > 0)
                {
                    View scratchesSeparator = Styles.CreateSeparator();
                    scratchesLayout.Children.Add(scratchesSeparator);
                }
            }

            // An active analysis lists every scratch entry. An inactive one shows just
            // Scratches[0], passing false so CriterionView receives the disabled state.
            if (zone.IsScratchesAnalysisActive)
            {
                foreach (ImperfectionResult cornerScratch in zone.Scratches)
                {
                    scratchesLayout.Children.Add(new CriterionView(cornerScratch, zone.IsScratchesAnalysisActive));
                }
            }
            else
            {
                scratchesLayout.Children.Add(new CriterionView(zone.Scratches[0], zone.IsScratchesAnalysisActive));
            }

            scratchesParentLayout.Children.Add(scratchesLayout);
            Children.Add(scratchesParentLayout, 1, 0);

            var defectsParentLayout = new StackLayout();
            var defectsLayout = new StackLayout
            {
                Spacing = 0
            };

            if (!landscape)
            {
                Label defectsLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.Italic,
                    Text = FipResources.Get("Defects"),
                    TextColor = Styles.DORLEREXLightBlue,
                };
                defectsLayout.Children.Add(defectsLabel);

                if (zone.Defects.Length > 0)
                {
                    View defectsSeparator = Styles.CreateSeparator();
                    defectsLayout.Children.Add(defectsSeparator);
                }
            }

            // Defects follow the same rule: all entries when active, only the first when inactive.
            if (zone.IsDefectsAnalysisActive)
            {
                foreach (ImperfectionResult defect in zone.Defects)
                {
                    defectsLayout.Children.Add(new CriterionView(defect, zone.IsDefectsAnalysisActive));
                }
            }
            else
            {
                defectsLayout.Children.Add(new CriterionView(zone.Defects[0], zone.IsDefectsAnalysisActive));
            }

            // In landscape, defects fill their own parent for column 2. In portrait, they are
            // appended to the scratches parent, so scratches and defects share column 1 top to
            // bottom.
            if (landscape)
            {
                defectsParentLayout.Children.Add(defectsLayout);
            }
            else
            {
                scratchesParentLayout.Children.Add(defectsLayout);
            }

            if (landscape)
            {
                Children.Add(defectsParentLayout, 2, 0);
            }
            else
            {
                Children.Add(defectsParentLayout, 1, 0);
            }
        }
    }
}
