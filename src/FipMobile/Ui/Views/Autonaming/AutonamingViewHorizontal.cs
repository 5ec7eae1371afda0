/*
 * Lays out the autonaming editor for wide screens. The preview is on top, and below it a
 * horizontal row holds columns. When SupportAdvancedEdition is set, that row contains the inactive
 * elements pool, the active drop zone and the edition column, each under a title. Otherwise it
 * contains only the edition column. Every measure pass with a finite width splits that width
 * 35/35/30 among the three columns, or gives it all to the edition column. Each refresh
 * invalidates the measure so the split is reapplied.
 */
using System;
using FipMobile.Ui.Controls.Autonaming;
using FipMobile.Ui.DragAndDrop;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Views.Autonaming
{
    public sealed class AutonamingViewHorizontal : AutonamingViewBase
    {
        private StackLayout _inactiveLayout;
        private StackLayout _activeLayout;
        private StackLayout _editionLayout;
        private StackLayout _mainLayout;

        public AutonamingViewHorizontal(AutonamingViewModel viewModel):base(viewModel, true)
        {
            // The children are placed before the full refresh, so the zone and pool fill in at
            // their final positions.
            AddChildren();
            Refresh(true);
        }

        private void AddChildren()
        {
            AddFilenamePreview();
            //
            // Layout de fichiers
            //
            if (_mainLayout == null)
            {
                _mainLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                Children.Add(_mainLayout);
            }

            if (ViewModel.SupportAdvancedEdition)
            {
                //
                // Inactive filenames
                //
                _inactiveLayout = new StackLayout
                    { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };

                AddTitle(_inactiveLayout.Children, GetInactiveTitle());
                // Insert(0) and Insert(1) put the inactive and active columns ahead of the edition
                // column, which is added later with Add.
                _mainLayout.Children.Insert(0, _inactiveLayout);
                // AddTitle has filled indices 0 (label) and 1 (separator), so index 2 puts the
                // pool directly under them.
                _inactiveLayout.Children.Insert(2, ElementsPool);
                //
                // Active filenames
                //
                _activeLayout = new StackLayout
                    { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };

                AddTitle(_activeLayout.Children, GetActiveTitle());
                _mainLayout.Children.Insert(1, _activeLayout);
                ActiveFilenameZone.VerticalOptions = LayoutOptions.FillAndExpand;
                // As with the pool, index 2 follows the title label and separator.
                _activeLayout.Children.Insert(2,ActiveFilenameZone);
            }
            //
            // Filename edition
            //
            if (_editionLayout== null)
            {
                _editionLayout = new StackLayout { Orientation = StackOrientation.Vertical };

                AddTitle(_editionLayout.Children, GetEditionTitle());
                _editionLayout.Children.Add(FilenameEdition);
                _mainLayout.Children.Add(_editionLayout);
            }
            Orientation = StackOrientation.Vertical;
        }

        protected override void Refresh(bool fullRefresh)
        {
            base.Refresh(fullRefresh);
            // Invalidation makes OnMeasure run again, so the column widths are recomputed after
            // the content changes.
            InvalidateMeasure();
        }

        /// <summary>
        /// On last column width
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Infinite or non-positive constraints skip this block and keep the previous width
            // requests.
            if (widthConstraint > 0 && !Double.IsInfinity(widthConstraint))
            {
                if (ViewModel.SupportAdvancedEdition)
                {
                    // For a width of 1000, the inactive and active columns get 350 each and the
                    // edition column gets 300.
                    _inactiveLayout.WidthRequest = widthConstraint * 0.35;
                    _activeLayout.WidthRequest = widthConstraint * 0.35;
                    _editionLayout.WidthRequest = widthConstraint * 0.3;
                }
                else
                {
                    // Without advanced edition, the other two columns were never created, so only
                    // the edition column is sized.
                    _editionLayout.WidthRequest = widthConstraint;
                }
                _mainLayout.WidthRequest = widthConstraint;
            }

            return base.OnMeasure(widthConstraint, heightConstraint);
        }
    }
}
