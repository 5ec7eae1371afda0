/*
 * Shows an enum identification field as a picker of its possible values and writes the chosen text
 * back to the field's Value.
 */
using System;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.Models.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Identification
{
  class IdentificationEnumCell : IdentificationBaseCell<Picker>
  {
    public IdentificationEnumCell(IdentificationFieldViewModel identificationField, EnumIdentificationField enumField) : base(identificationField, 
      () => CreateEditView(identificationField, enumField))
    {
      // The handler is attached after the base constructor has built and preselected the picker,
      // so the initial selection does not write to Value.
      EditView.SelectedIndexChanged += EditViewOnSelectedIndexChanged;
    }

    void EditViewOnSelectedIndexChanged(object sender, EventArgs eventArgs)
    {
      // Index -1 means nothing is selected; it is ignored rather than clearing Value.
      if (EditView.SelectedIndex < 0)
        return;

      IdentificationField.Value = EditView.Items[EditView.SelectedIndex];
    }

    static Picker CreateEditView(IdentificationFieldViewModel identificationField, EnumIdentificationField enumField)
    {
      var editView = new Picker { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
      if (UseSmallerText())
      {
        editView.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
      }

      // The index stays 0, the first item, when the current value is not among the possible
      // values; if a value repeats, the last match wins.
      var index = 0;

      foreach (var enumValue in enumField.GetPossibleValues())
      {
        if (identificationField.Value == enumValue)
        {
          index = editView.Items.Count;
        }

        editView.Items.Add(enumValue);
      }

      editView.SelectedIndex = index;
      return editView;
    }
  }
}
