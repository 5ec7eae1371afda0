/*
 * Provides the base of the autonaming editor views. The constructor builds a drag-and-drop manager
 * and a field factory around one view model. It then creates the active filename drop zone, the
 * elements pool and the filename edition control, and subscribes to the model's PropertyChanged.
 * Subclasses place these controls and then call Refresh(true). After that, changes to the
 * modification count or the preview trigger Refresh(false). That call rebuilds the zone and pool
 * only when the model reports an active change, or only reorders the zone when it reports a
 * reorder. Leave must be called to remove the subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FipMobile.Ui.Controls.Autonaming;
using FipMobile.Ui.DragAndDrop;
using FipMobile.Ui.Utilities;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;
using Ralsanex.Fip.Resources.Properties.Fip;
using FipResources= Ralsanex.Fip.Resources.Properties.Fip.FipResources;
using OpticalResources=Ralsanex.Fip.Resources.Properties.Optical.OpticalResources;
namespace FipMobile.Ui.Views.Autonaming
{
    public class AutonamingViewBase: StackLayout
    {
        #region Fields

        protected readonly AutonamingViewModel ViewModel;
        protected readonly DragAndDropManager DragAndDropManager;

        private Label _filenamePreview;
        protected readonly ElementsPool ElementsPool;
        protected readonly ActiveFilenameDropZone ActiveFilenameZone;
        protected readonly FilenameEdition FilenameEdition;

        #endregion

        protected AutonamingViewBase(AutonamingViewModel viewModel, bool vertical)
        {
            Padding = 15;
            // The model becomes the binding context, so the preview label's property-path bindings
            // resolve against it.
            BindingContext = ViewModel = viewModel;
            DragAndDropManager = new DragAndDropManager(viewModel);
            // One factory, built on the single manager, is shared by the drop zone and the pool,
            // so dragged fields move between them through the same manager.
            DragFieldFactory dragFieldFactory = new DragFieldFactory(DragAndDropManager);
            ActiveFilenameZone = new ActiveFilenameDropZone(ViewModel, DragAndDropManager, dragFieldFactory);
            // The pool takes the vertical flag as given, while FilenameEdition takes its inverse.
            ElementsPool = new ElementsPool(ViewModel, DragAndDropManager, dragFieldFactory, vertical);
            FilenameEdition = new FilenameEdition(ViewModel, !vertical);
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        protected void AddFilenamePreview()
        {
            // Repeated calls return here, so the title and label are added only once.
            if (_filenamePreview != null)
                return;
            // Filename preview
            AddTitle(OpticalResources.Get("Preview").Trim(':'));

            _filenamePreview = new Label();
            _filenamePreview.SetBinding(Label.TextProperty, TabbedAutonamingViewModel.FileNamePreviewProperty);
            // The preview's text colour follows IsValid through a converter given black, red and
            // black; red is the only non-black choice.
            _filenamePreview.SetBinding(Label.TextColorProperty, TabbedViewModel.IsValidProperty, BindingMode.Default, 
                new BoolToObjectConverter<Color>(Color.Black, Color.Red, Color.Black));

            Children.Add(_filenamePreview);
        }

        //detach the view events from the model
        public void Leave()
        {
            // Without this, the model keeps calling ViewModelOnPropertyChanged and keeps the view
            // alive.
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            if (e.PropertyName == TabbedAutonamingViewModel.ModificationCountProperty ||
                e.PropertyName == TabbedAutonamingViewModel.FileNamePreviewProperty)
            {
                Refresh(false);
            }
        }

        protected virtual void Refresh(bool fullRefresh)
        {
            // A full refresh rebuilds both zone and pool whatever ActiveChange says. Otherwise, a
            // reorder touches only the drop zone, and if neither flag is set nothing happens.
            if (fullRefresh || ViewModel.ActiveChange)
            {
                ActiveFilenameZone.Refresh();
                ElementsPool.Refresh();

            }
            else if (ViewModel.Reorder)
            {
                ActiveFilenameZone.Reorder();
            }
        }

        /// <summary>
        /// Adds a separator and a title to the children
        /// </summary>
        protected View AddTitle(string title)
        {
            return AddTitle(Children, title);
        }

        /// <summary>
        /// Adds a separator and a title to the children
        /// </summary>
        protected View AddTitle(IList<View> children, string title)
        {
            // Each call appends two children, the label and then a separator, and returns the
            // label. Subclasses rely on this count when inserting at fixed indices.
            Label label = new Label
            {
                    Text = title,
                    TextColor = Styles.DORLEREXLightBlue,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            children.Add(label);
            children.Add(Styles.CreateSeparator(Styles.DORLEREXLightBlue));
            return label;
        }
        protected string GetInactiveTitle() => FipResources.Get("InactiveIdentifiers");
        protected string GetActiveTitle() => FipResources.Get("ActiveIdentifiers");
        protected string GetEditionTitle() => FipResources.Get("FilenameEdition");
    }
}
