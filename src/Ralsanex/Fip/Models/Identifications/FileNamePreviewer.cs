/*
 * Builds the autonaming filename preview by joining cleaned field values with the identification's
 * separator. For an incrementing identification it first derives an incremented autonaming copy,
 * applies the stored identification to it, and then checks the resulting name against the length
 * limit.
 */
using System.Linq;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
	public static class FileNamePreviewer
	{
		public static string GetIncrementedFileName(FipIdentification referenceIdentification, 
            FipIdentification storedIdentification, out bool valid)
		{
			var newIdentification = FipIdentification.CreateAutonamingIdentification(referenceIdentification);
			newIdentification.IncrementIdentification();
			newIdentification.ApplyIdentification(storedIdentification);

			var identificationToValid = GetTestName(newIdentification);
			if (string.IsNullOrEmpty(identificationToValid))
			{
				valid = false;
				return identificationToValid;
			}

			// A name of up to 127 characters is returned unchanged and without an extension. A
			// longer one is marked invalid and cut to 121 characters plus ".cmax2", which gives
			// exactly 127.
			valid = !Autonaming.FileNameToLong(identificationToValid);
			if (valid)
			{
				return identificationToValid;
			}

			identificationToValid = Autonaming.ClampFileName(identificationToValid);
			return identificationToValid;
		}

		public static string GetTestName(FipIdentification identification)
		{
			var nonEmptyFields = identification.GetNonEmptyFields().Where(x => x.Id != (int) IdentificationEnum.ConnectorType).ToList();
			var separator = string.Empty;
			var fieldsInFileName = nonEmptyFields.Where(x => x.IncludeInFilename).OrderBy(x => x.Order).ToList();
			// On mobile platforms the fields are ordered by OrderInAutonaming instead of Order.
			if (RunningDevice.Current.PlatformType.IsMobile())
			{
				fieldsInFileName = nonEmptyFields.Where(x => x.IncludeInFilename).OrderBy(x => x.OrderInAutonaming).ToList();
			}
			string fileName = string.Empty;
			foreach (var field in fieldsInFileName)
			{
				var cleanValue = Autonaming.CleanValue(field.Value);
				// A value that is empty after cleaning is skipped, and the separator is only set
				// after the first kept value. For example, "A", "?" and "B" with "_" give "A_B",
				// with no leading separator.
				if (!string.IsNullOrEmpty(cleanValue))
				{
					fileName = string.Format("{0}{1}{2}", fileName, separator, cleanValue);
					separator = identification.Separator;
				}
			}

			if (string.IsNullOrEmpty(fileName))
			{
                return fileName = string.Empty;                
			}
			return fileName;
		}
	}
}
