/*
 * Provides the row view used for each zone element and the command behind its button. DragField
 * lays out an indentation label, a name label and a "+"/"-" button. Its Update rebinds the row to
 * an element and recomputes sizes only when the element id changes. DragAndDropCommand keeps the
 * button text in step with the element's active state and, when run, asks the parent zone view
 * model to toggle that element. DragObject ties the row to its manager and parent drop zone for
 * drag operations.
 */
using System.Windows.Input;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    public class DragAndDropCommand : BindableObject, ICommand
    {
        /// <summary>
        /// Shown while the element is inactive; the minus sign is shown while it is active.
        /// </summary>
        private const string TextActivate = "+";
        private const string TextDeactivate = "-";

        public static readonly BindableProperty TextProperty =

        BindableProperty.CreateAttached(
            "Text",
            typeof(string),
            typeof(DragAndDropCommand),
            string.Empty,
            BindingMode.OneWay);

        private IZoneElementViewModel _viewModel;
        private readonly IDestinationZoneViewModel _parentViewModel;
        /// <summary>
        /// Initialized to an empty handler so the event is never null.
        /// </summary>
        public event System.EventHandler CanExecuteChanged = (a, b) => { };

        public DragAndDropCommand(IZoneElementViewModel viewModel, IDestinationZoneViewModel parentViewModel)
        {
            _parentViewModel = parentViewModel;
            Update(viewModel);
        }

        public void Update(IZoneElementViewModel viewModel)
        {
            _viewModel = viewModel;
            RefreshText();
        }

        public string Text {
            get { return (string) GetValue(TextProperty); }
            private set { SetValue(TextProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Toggles the element's active state, passing -1 as the index, as
            // ReturnToOriginalDropZone also does.
            _parentViewModel.SetActive(_viewModel.Id, !_viewModel.IsActive, -1);
            // Text is recomputed from the element's IsActive after the call, so it reflects
            // whatever state the view model holds by then.
            RefreshText();
        }

        private void RefreshText()
        {
            if (!_viewModel.IsActive)
            {
                Text = TextActivate;
            }
            else
            {
                Text = TextDeactivate;
            }
        }
    }


    public class DragField : StackLayout, IDragObjectView
    {
        private static readonly Color TextColor = Color.White;
        private static readonly Color BackGroundColor = Styles.DORLEREXDarkBlue;

        private readonly Label _indentation;
        private readonly Label _incrementName;
        private readonly Button _action;
        /// <summary>
        /// One command per field, created by the factory and rebound through Update together with
        /// the field.
        /// </summary>
        private readonly DragAndDropCommand _command;

        public DragAndDropManager DragAnDropManager { get; private set; }

        public DragAndDropZoneObject DragObject { get; private set; }

        public int ElementId { get; private set; }

        public DragField(DragAndDropManager dragAndDropManager, IDropZone parentDropZone, DragAndDropCommand command)
        {
            DragAnDropManager = dragAndDropManager;
            _command = command;

            Orientation = StackOrientation.Horizontal;
            BackgroundColor = BackGroundColor;

            _indentation = new Label()
                           {
                               FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                               HorizontalOptions = LayoutOptions.Start,
                               VerticalOptions = LayoutOptions.Center
                           };
            Children.Add(_indentation);

            double fontSize;
            // Only Android tablets get the medium name font; every other device, iOS tablets
            // included, uses small.
            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.Android)
            {
                fontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                fontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }

            _incrementName = new Label()
                             {
                                 FontSize = fontSize,
                                 HorizontalOptions = LayoutOptions.Start,
                                 VerticalOptions = LayoutOptions.Center,
                                 TextColor = TextColor,
                                 HorizontalTextAlignment = TextAlignment.Start
                             };
            Children.Add(_incrementName);

            _action = new Button()
                      {
                          FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                          HorizontalOptions = LayoutOptions.End,
                          VerticalOptions = LayoutOptions.Center,
                          TextColor = TextColor,
                      };
            Children.Add(_action);

            DragObject = new DragAndDropZoneObject(DragAnDropManager, parentDropZone);
            // A value that no element id is expected to match, so the first Update always runs the
            // full layout path.
            ElementId = int.MinValue;
        }

        public void Update(IZoneElementViewModel elementViewModel)
        {
            _command.Update(elementViewModel);
            // The button text is refreshed on every call, even when the early return below skips
            // the layout.
            _action.Text = _command.Text;

            if (ElementId == elementViewModel.Id)
            {
                return;
            }

            ElementId = elementViewModel.Id;

            var height = 60;
            var width = 120;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                height = 40;
                width = 110;
            }

            HeightRequest = height;

            // Without a close button the name label also takes the button's space: on a tablet
            // with CanClose false, 110 + 40 gives 150.
            int width2 = elementViewModel.CanClose ? width : width + height;

            _action.IsVisible = elementViewModel.CanClose; 
            _action.Text = _command.Text;
            // The button is as wide as the row is tall.
            _action.WidthRequest = height;
            _action.Command = _command;

            _incrementName.Text = elementViewModel.Name + " ";
            _incrementName.WidthRequest = width2;
            
            InvalidateLayout();
        }

        public string Indentation {
            get { return _indentation.Text; }
            set { _indentation.Text = value; }
        }

        /// <summary>
        /// Only the background changes; the text colour is the same in both states.
        /// </summary>
        public void SetSelected(bool selected)
        {
            if (selected)
            {
                BackgroundColor = Styles.AndroidLollipopAccentDarkBlue;
                _incrementName.TextColor = TextColor;
            }
            else
            {
                BackgroundColor = BackGroundColor;
                _incrementName.TextColor = TextColor;
            }
        }
    }
}
