/*
 * Base layout for the increment screens. It builds the shared editor, the drag-and-drop manager,
 * the drop zone for active increments and the pool of elements, and it listens to the view model
 * so they stay in sync. Derived views place these pieces with AddIndentation and AddTitle and then
 * call Refresh. A change of the modification count triggers a partial refresh, and a "Leaving"
 * notification refreshes only the editor. Leave detaches the handler, so a view that is discarded
 * without calling it stays subscribed to the model.
 */
using System.ComponentModel;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;
using FipMobile.Ui.Controls.Increment;
using FipMobile.Ui.DragAndDrop;

namespace FipMobile.Ui.Views.Increment
{
    public class IncrementViewBase : StackLayout
    {
        Label _indentation;
        protected readonly IncrementsViewModel ViewModel;
        protected readonly DragAndDropManager DragAndDropManager;
        protected readonly ElementsPool ElementsPool;
        protected readonly ActiveIncrementDropZone ActiveIncrements;
        protected readonly IncrementEditor IncrementEditor;

        public IncrementViewBase(IncrementsViewModel viewModel, bool vertical)
        {
            Padding = new Thickness(15);
            ViewModel = viewModel;

            // The vertical flag goes to both the editor and the elements pool, so one orientation
            // governs the whole screen.
            IncrementEditor = new IncrementEditor(ViewModel, vertical);

            DragAndDropManager = new DragAndDropManager(viewModel);
            // A single factory and a single manager are shared by the drop zone and the pool,
            // which lets a field dragged out of one be dropped into the other.
            var dragFieldFactory = new DragFieldFactory(DragAndDropManager);
            ActiveIncrements = new ActiveIncrementDropZone(ViewModel, DragAndDropManager, dragFieldFactory);
            ElementsPool = new ElementsPool(ViewModel, DragAndDropManager, dragFieldFactory, vertical);

            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Must run before any Refresh, because UpdateIndentation dereferences _indentation. The
        /// label is added hidden and then shown only when a notice exists.
        /// </summary>
        protected void AddIndentation()
        {
            _indentation = new Label
            {
                IsVisible = false
            };
            Children.Add(_indentation);
            UpdateIndentation();
        }

        public void Leave()
        {
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            IncrementEditor.Refresh();
        }

        protected void AddTitle(string title)
        {
            AddTitle(Children, title);
        }

        /// <summary>
        /// Appends a light-blue centered title followed by a separator of the same colour, so each
        /// section gets a header with two children.
        /// </summary>
        protected void AddTitle(System.Collections.Generic.IList<View> children, string title)
        {
            var label = new Label
            {
                Text = title, 
                TextColor = Styles.DORLEREXLightBlue, 
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            children.Add(label);
            children.Add(Styles.CreateSeparator(Styles.DORLEREXLightBlue));
        }

        protected string GetInactiveTitle()
        {
            return FipResources.Get("IncrementInactive");
        }

        protected string GetActiveTitle()
        {
            return FipResources.Get("IncrementActive");
        }

        protected string GetEditionTitle()
        {
            return FipResources.Get("IncrementEdition");
        }

        /// <summary>
        /// Refresh(false) lets the flags on the model decide how much to rebuild, instead of
        /// rebuilding everything on every modification.
        /// </summary>
        void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TabbedIncrementsViewModel.ModificationCountProperty)
            {
                Refresh(false);
            }
            else if (e.PropertyName == "Leaving")
            {
                IncrementEditor.Refresh();
            }
        }

        void UpdateIndentation()
        {
            string notice = ViewModel.IndentationNotice;
            // A null or empty notice hides the label and clears its text, so stale text never
            // shows when it becomes visible again.
            if (string.IsNullOrEmpty(notice))
            {
                _indentation.IsVisible = false;
                _indentation.Text = "";
            }
            else
            {
                _indentation.IsVisible = true;
                _indentation.Text = notice;
            }
        }     

        /// <summary>
        /// A full request or an active-set change rebuilds both the drop zone and the pool. A pure
        /// reorder only reorders the drop zone. Otherwise neither is touched. In every case the
        /// indentation notice and the editor are refreshed.
        /// </summary>
        protected virtual void Refresh(bool fullRefresh)
        {
            if (fullRefresh || ViewModel.ActiveChange)
            {
                ActiveIncrements.Refresh();
                ElementsPool.Refresh();
            }
            else if (ViewModel.Reorder)
            {
                ActiveIncrements.Reorder();
            }
            UpdateIndentation();
            IncrementEditor.Refresh();
        }
    }
}
