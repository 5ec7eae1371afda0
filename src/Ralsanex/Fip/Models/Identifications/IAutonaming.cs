/*
 * Contract for building measure file names from a FipIdentification: Refresh takes an
 * identification, the GetFileName overloads and GetFileNameWithoutExtension return names for one,
 * one overload also returning a valid flag, and CustomFileName can be set directly.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Identifications
{
	/// <summary>
	/// Makes the measure file name from the identification fields.
	/// </summary>
	public interface IAutonaming
	{
		string FilenameWithoutExtension { get; }

		string CustomFileName { get; set; }

		int CustomFieldOrder { get; }

		void Refresh(FipIdentification identification);

		List<IdentificationField> GetAutonamingFields();

		string GetFileName(FipIdentification identification);

		string GetFileName(FipIdentification identification, out bool valid);

		string GetFileNameWithoutExtension(FipIdentification identification);
	}
}
