/*
 * Shows an identification field's value as grey, non-editable text. The text is either the raw
 * Value or a string formatted by a subclass such as the date cell.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using FipMobile.Ui.Utilities;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Identification
{
  class IdentificationReadOnlyCell : IdentificationBaseCell<Label>
  {
    public IdentificationReadOnlyCell(IdentificationFieldViewModel identificationField) : this(identificationField, identificationField.Value)
    {
    }

    /// <summary>
    /// Subclasses pass an already formatted string, which replaces the raw value.
    /// </summary>
    protected IdentificationReadOnlyCell(IdentificationFieldViewModel identificationField, string formattedValue) : base(identificationField, () => CreateEditView(formattedValue))
    {
    }

    private static Label CreateEditView(string value)
    {
      // Long values are cut off with an ellipsis after at most four lines.
      var editView = new Label
      {
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Text = value,
        TextColor = Styles.DORLEREXGray,
        LineBreakMode = LineBreakMode.TailTruncation,
        MaxLines = 4
      };
      if (UseSmallerText())
      {
        editView.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
      }
      return editView;
    }
  }
}
