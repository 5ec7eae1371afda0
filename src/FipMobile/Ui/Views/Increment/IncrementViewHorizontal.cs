/*
 * Lays out the increment screen as a horizontal row of three vertical sections (inactive pool,
 * active drop zone, editor), each with its own title, placed under the indentation notice. The
 * three section layouts are kept in fields so OnMeasure can assign them widths as fractions of the
 * width it is offered. Every refresh also invalidates the measure, so the widths are recomputed
 * whenever the content changes.
 */
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.Views.Increment
{
    // division of display area
    // 35% - inactive
    // 35% - active
    // 30% - edition
    public sealed class IncrementViewHorizontal : IncrementViewBase
    {
        StackLayout _inactiveLayout;
        StackLayout _activeLayout;
        StackLayout _editionLayout;

        public IncrementViewHorizontal(IncrementsViewModel viewModel)
            : base(viewModel, true)
        {
            // Children must exist before Refresh(true), since Refresh updates the indentation
            // label and the section contents.
            AddChildren();
            Refresh(true);
        }

        void AddChildren()
        {
            AddIndentation();

            // layout for inactive values
            _inactiveLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            AddTitle(_inactiveLayout.Children, GetInactiveTitle());
            _inactiveLayout.Children.Add(ElementsPool);

            // layout for active values 
            _activeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Both the drop zone and its wrapper fill and expand, so the active area takes the
            // spare vertical space.
            ActiveIncrements.VerticalOptions = LayoutOptions.FillAndExpand;
            AddTitle(_activeLayout.Children, GetActiveTitle());
            _activeLayout.Children.Add(ActiveIncrements);

            // layout for the edition area
            _editionLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            AddTitle(_editionLayout.Children, GetEditionTitle());
            _editionLayout.Children.Add(IncrementEditor);

            var sublayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            sublayout.Children.Add(_inactiveLayout);
            sublayout.Children.Add(_activeLayout);
            sublayout.Children.Add(_editionLayout);
            Children.Add(sublayout);

            Orientation = StackOrientation.Vertical;
        }

        protected override void Refresh(bool fullRefresh)
        {
            base.Refresh(fullRefresh);
            // Content may have grown or shrunk, so the measure is invalidated to rerun OnMeasure
            // and reapply the width split.
            this.InvalidateMeasure();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // An unconstrained (infinite) or non-positive width is skipped, leaving the previous
            // width requests in place. With a width of 1000, inactive and active each request 350
            // and the editor requests 300.
            if (widthConstraint > 0 && !double.IsInfinity(widthConstraint))
            {
                // 35% for active Increments and Inactive Increments
                _inactiveLayout.WidthRequest = widthConstraint * 0.35;
                _activeLayout.WidthRequest = widthConstraint * 0.35;

                // 30% for the Increment Editor
                _editionLayout.WidthRequest = widthConstraint * 0.30;
            }
            return base.OnMeasure(widthConstraint, heightConstraint);
        }
    }
}
