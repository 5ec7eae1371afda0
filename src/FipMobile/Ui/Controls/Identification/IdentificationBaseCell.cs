/*
 * Builds list cells that show one identification field as a two-column row, with a caption on the
 * left and a type-specific edit view on the right. The non-generic base holds the field view
 * model, and its Create factory picks the concrete cell. The generic base lays out the row and
 * binds the identifier picker two-way to SelectedIdentifier. It hooks field and picker events only
 * between OnAppearing and OnDisappearing. Choosing an identifier that needs a custom name opens a
 * prompt, and a cancelled or refused entry reverts the choice.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using FipMobile.Ui.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Identification
{
  /// <summary>
  /// Subclasses supply the right column through a factory that runs inside this constructor, so
  /// EditView is already set when their own constructor body starts.
  /// </summary>
  abstract class IdentificationBaseCell<TView> : IdentificationBaseCell where TView : View
  {
    readonly Grid _mainLayout;
    readonly IdentificationPicker _identifiersPicker;
    protected TView EditView { get; private set; }
    protected IdentificationBaseCell(IdentificationFieldViewModel identificationField, Func<TView> createEditView) : base(identificationField)
    {
      BindingContext = IdentificationField;

      _mainLayout = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(15, 5, 15, 5) };

      // isTablet is fixed to false here, so the caption column takes 0.38 star against 0.62 for
      // the edit column, and no Auto row is added.
      bool isTablet = false;
      float columnWidth = isTablet ? 0.42f : 0.38f;

      _mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columnWidth, GridUnitType.Star) });
      _mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1 - columnWidth, GridUnitType.Star) });

      if (isTablet)
      {
        _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
      }
      
      View viewIdField;
      // A field whose selected identifier index is zero or more gets a picker of identifiers; a
      // negative index shows a fixed label instead.
      if (identificationField.SelectedIdentifier >= 0 && !isTablet)
      {
        _identifiersPicker = new IdentificationPicker();
        if (UseSmallerText())
        {
          _identifiersPicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
        }
        foreach (var identifier in identificationField.IdentifiersList)
          _identifiersPicker.Items.Add(identifier);

        // Two-way binding writes the user's choice back to SelectedIdentifier and moves the picker
        // when the view model changes it.
        _identifiersPicker.SetBinding(Picker.SelectedIndexProperty, IdentificationFieldViewModel.SelectedIdentifierProperty, BindingMode.TwoWay);
        _identifiersPicker.BindingContext = identificationField;

        viewIdField = _identifiersPicker;
      }
      else
      {
        Label label = new Label
        {
          HorizontalOptions = LayoutOptions.StartAndExpand,
          LineBreakMode = LineBreakMode.WordWrap,
          TextColor = Color.Black, 
          Text = identificationField.Name,
          VerticalOptions = LayoutOptions.Center
        };

        // Custom fields show the identifier the user entered instead of the field name.
        if (identificationField.OriginalField.CustomField)
        {
          label.Text = identificationField.CustomIdentifier;
        }

        if (UseSmallerText())
        {
          label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + .1;
        }
        viewIdField = label;
      }

      EditView = createEditView();
      // IsEditable is read once here, and read again only after a picker selection that needs no
      // prompt.
      EditView.IsEnabled = IdentificationField.IsEditable;

      // The tap binds to the Command property of the underlying field model, not to the command
      // passed to Create.
      if (identificationField.IsClickable)
      {
        var tapGesture = new TapGestureRecognizer {BindingContext = identificationField.OriginalField};
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "Command");
        _mainLayout.GestureRecognizers.Add(tapGesture);
      }

      _mainLayout.Children.Add(viewIdField, 0, 0);
      _mainLayout.Children.Add(EditView, 1, 0);

      // This holds on every device except an iOS tablet, and only for an edit view whose exact
      // runtime type is Entry; a subclass of Entry does not match.
      if (Device.Idiom != TargetIdiom.Tablet || Device.RuntimePlatform != Device.iOS)
      {
        if (EditView.GetType() == typeof(Entry))
        {
          Height = 45; // this keeps all cells the same size
        }
      }

      View = _mainLayout;
    }

    /// <summary>
    /// Subscriptions made here are removed in OnDisappearing, so the cell reacts only while shown.
    /// iOS commits a picker choice when the picker loses focus, and Android commits it when the OK
    /// button is pressed.
    /// </summary>
    protected override void OnAppearing()
    {
      base.OnAppearing();
      IdentificationField.PropertyChanged += IdentificationFieldOnPropertyChanged;

      if (_identifiersPicker != null)
      {
        if (Device.RuntimePlatform == Device.iOS)
        {
          _identifiersPicker.Unfocused += IdentifiersPickerItemSelected;
        }
        else if (Device.RuntimePlatform == Device.Android)
        {
          _identifiersPicker.OkButtonClicked += IdentifiersPickerItemSelected;
        }
      }
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      IdentificationField.PropertyChanged -= IdentificationFieldOnPropertyChanged;

      if (_identifiersPicker != null)
      {
        if (Device.RuntimePlatform == Device.iOS)
        {
          _identifiersPicker.Unfocused -= IdentifiersPickerItemSelected;
        }
        else if (Device.RuntimePlatform == Device.Android)
        {
          _identifiersPicker.OkButtonClicked -= IdentifiersPickerItemSelected;
        }
      }
    }

    /// <summary>
    /// This is async void because it is an event handler; awaiting the prompt makes the submit or
    /// revert run only after the user answers.
    /// </summary>
    async void IdentifiersPickerItemSelected(object sender, EventArgs e)
    {
      string description;
      if (IdentificationField.MustPromptCustomIdentifier(out description))
      {
        //Prompt user for custom identifier
        var promptConfig = new PromptConfig
        {
          IsCancellable = true,
          InputType = InputType.Default,
          Title = FipResources.Get("CustomIdentifier"),
          Text = description,
          OkText = FipResources.Get("OK"),
          CancelText = FipResources.Get("Cancel"),
        };
        
        var result = await UserDialogs.Instance.PromptAsync(promptConfig);
        
        // A cancelled prompt and a custom identifier that SubmitCustomIdentifier refuses both
        // restore the previous identifier.
        if (result.Ok == false)
        {
          //Test reverting back to previous identifier
          IdentificationField.RevertToPreviousCustomIdentifier();
        }
        else if (IdentificationField.SubmitCustomIdentifier(result.Text) == false)
        {
          // Try to revert back to previous identifier
          IdentificationField.RevertToPreviousCustomIdentifier();
        }
      }
      else
      {
        // When no prompt is needed, IsEditable is read again so the edit view follows the newly
        // chosen identifier.
        EditView.IsEnabled = IdentificationField.IsEditable;
      }
    }

    void IdentificationFieldOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // The picker items are rebuilt only when the list really differs, so a notification with
      // identical contents does not clear the picker.
      if (e.PropertyName == IdentificationFieldViewModel.IdentifiersListProperty && _identifiersPicker.Items.SequenceEqual(IdentificationField.IdentifiersList) == false)
      {
        _identifiersPicker.Items.Clear();
        foreach (var identifier in IdentificationField.IdentifiersList)
          _identifiersPicker.Items.Add(identifier);
      }
    }

    /// <summary>
    /// True only on tablets running iOS or Android.
    /// </summary>
    protected static bool UseSmallerText()
    {
      return Device.Idiom == TargetIdiom.Tablet &&
        (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android);
    }
  }

  public abstract class IdentificationBaseCell : ViewCell
  {
    public string Name
    {
      get { return IdentificationField.Name; }
    }

    protected readonly IdentificationFieldViewModel IdentificationField;

    protected IdentificationBaseCell(IdentificationFieldViewModel identificationField)
    {
      IdentificationField = identificationField;
    }

    /// <summary>
    /// The order of checks decides the cell. A date field always gets the date cell, even if it is
    /// editable. Next come clickable read-only, plain read-only and enum fields, and anything else
    /// falls back to a string cell. For example, an enum field marked read-only gets
    /// IdentificationReadOnlyCell, not a picker.
    /// </summary>
    public static IdentificationBaseCell Create(IdentificationFieldViewModel identificationField, ICommand command)
    {
      var dateField = identificationField.OriginalField as Ralsanex.Fip.Models.Identifications.DateTimeIdentificationField;
      if (dateField != null)
      {
        return new IdentificationDateCell(identificationField, dateField);
      }

      if (identificationField.IsClickable && identificationField.IsReadOnly)
      {
        return new IdentificationReadOnlyClickableCell(identificationField, command);
      }

      if (identificationField.IsReadOnly)
      {
        return new IdentificationReadOnlyCell(identificationField);
      }

      var enumField = identificationField.OriginalField as Ralsanex.Fip.Models.Identifications.EnumIdentificationField;
      if (enumField != null)
      {
        return new IdentificationEnumCell(identificationField, enumField);
      }

      return new IdentificationStringCell(identificationField);
    }
  }
}
