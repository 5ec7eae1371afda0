/*
 * Shows a read-only identification value that carries a trailing arrow image and runs the given
 * command on tap, unless the value is empty.
 */
using System.Windows.Input;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Identification
{
  class IdentificationReadOnlyClickableCell : IdentificationBaseCell<View>
  {
    public IdentificationReadOnlyClickableCell(IdentificationFieldViewModel identificationField, ICommand command) : this(identificationField, identificationField.Value, command)
    {
    }

    /// <summary>
    /// The command comes from the Create factory and is attached to the edit view. This is separate
    /// from the row tap, which the base cell binds to the field model's own Command.
    /// </summary>
    protected IdentificationReadOnlyClickableCell(IdentificationFieldViewModel identificationField, string formattedValue, ICommand command) : base(identificationField, 
      () => CreateEditView(formattedValue, command))
    {
    }

    private static View CreateEditView(string value, ICommand command)
    {
      var labelView = new Label
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        LineBreakMode = LineBreakMode.TailTruncation,
        Text = value,
        TextColor = Styles.DORLEREXGray,
        VerticalOptions = LayoutOptions.Center
      };

      if (UseSmallerText())
      {
        labelView.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
      }
      
      // An empty value returns the bare label, with no arrow and no tap handler.
      if (value.Length <= 0)
      {
        return labelView;
      }

      var image = new Image { HorizontalOptions = LayoutOptions.EndAndExpand, Source = "ic_menu_next_medium_thin_dorlerex_light_blue", VerticalOptions = LayoutOptions.Center };

      var localStack = new StackLayout { Children = { labelView, image }, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 5, VerticalOptions = LayoutOptions.Center};
      var columnView =
        localStack;

      // Clears any recognizers on the new stack before adding the tap, so the passed command is
      // the only gesture on it.
      columnView.GestureRecognizers.Clear();
      columnView.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });

      return columnView;
    }
  }
}
