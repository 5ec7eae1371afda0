/*
 * Lays out the autonaming editor in a single column for narrow screens. From the top it shows the
 * preview, the edition title and editor, then, when SupportAdvancedEdition is set, the inactive
 * pool and the active drop zone under their own titles. Each refresh invalidates the measure.
 */
using System;
using FipMobile.Ui.Controls.Autonaming;
using FipMobile.Ui.DragAndDrop;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Views.Autonaming
{
    public sealed class AutonamingViewVertical : AutonamingViewBase
    {
        private View _inactiveTitle;
        private View _activeTitle;

        public AutonamingViewVertical(AutonamingViewModel viewModel) : base(viewModel, false)
        {
            AddChildren();
            Refresh(true);
        }

        private void AddChildren()
        {
            AddFilenamePreview();
            //
            // Filename edition
            //
            if (!Children.Contains(FilenameEdition))
            {
                AddTitle(GetEditionTitle());
                Children.Add(FilenameEdition);
            }

            if (ViewModel.SupportAdvancedEdition)
            {
                //
                // Filename Selection
                //

                // Eelement pool
                if (_inactiveTitle == null)
                    _inactiveTitle = AddTitle(GetInactiveTitle());
                ElementsPool.VerticalOptions = LayoutOptions.Fill;
                // Index 8 follows preview title (0–1), preview label (2), edition title (3–4),
                // editor (5) and inactive title (6–7).
                Children.Insert(8, ElementsPool);
                if (_activeTitle == null)
                    _activeTitle = AddTitle(GetActiveTitle());
                ActiveFilenameZone.VerticalOptions = LayoutOptions.FillAndExpand;
                // The active title fills indices 9 and 10, so the drop zone lands at 11.
                Children.Insert(11, ActiveFilenameZone);
            }

            Orientation = StackOrientation.Vertical;
        }

        protected override void Refresh(bool fullRefresh)
        {
            base.Refresh(fullRefresh);
            // Invalidation remeasures the stack after its content changes.
            InvalidateMeasure();
        }
    }
}
