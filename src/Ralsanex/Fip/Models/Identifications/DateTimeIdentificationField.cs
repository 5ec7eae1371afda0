/*
 * Identification field holding a DateTime from which its text Value is derived; setting Value
 * directly leaves the DateTime unchanged.
 */
using System;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
	public class DateTimeIdentificationField : IdentificationField
	{
		DateTime _dateTime;

		public DateTimeIdentificationField(int id)
            : base(id)
		{
		}

		public DateTimeIdentificationField(IdentificationEnum id)
            : base(id)
		{
		}

		public DateTime DateTime
		{
			get => _dateTime;
			set
			{
				// DateTime.MinValue clears the text; any other value is written as yyyy-MM-dd
				// HH:mm:ss.
				_dateTime = value;
				// Convert back to local time for serialization.
				Value = _dateTime == DateTime.MinValue ? string.Empty : _dateTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
			}
		}

		public override string Value
		{
			get => base.Value;
			set
			{
				// An exception from the base setter is logged and swallowed rather than passed to
				// the caller.
				try
				{
					base.Value = value;
				}
				catch (Exception e)
				{
					Log.LogException(this, e);
				}
			}
		}
	}
}
