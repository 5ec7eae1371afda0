/*
 * Shows a date-time identification field as read-only text, converted to local time and formatted
 * as a sortable date with a 24-hour time.
 */
using System;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.Models.Identifications;

namespace FipMobile.Ui.Controls.Identification
{
  class IdentificationDateCell : IdentificationReadOnlyCell
  {
    public IdentificationDateCell(IdentificationFieldViewModel identificationField, DateTimeIdentificationField dateField) : base(identificationField, FormatDate(dateField))
    {
    }
    
    static string FormatDate(DateTimeIdentificationField dateField)
    {
      // DateTime.MinValue marks an unset date and is shown as an empty string.
      if (dateField.DateTime == DateTime.MinValue)
        return string.Empty;

      var localTime = dateField.DateTime.ToLocalTime();
      return localTime.ToString("yyyy-MM-dd HH:mm:ss");
    }
  }
}
