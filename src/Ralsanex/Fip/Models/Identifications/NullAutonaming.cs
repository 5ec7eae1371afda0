/*
 * IAutonaming implementation that produces only empty names, reports every name as valid and
 * exposes no fields.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Identifications
{
    public class NullAutonaming : IAutonaming
    {
        public string FilenameWithoutExtension
        {
            get { return string.Empty; }
        }

        public void Refresh(FipIdentification identification)
        {
        }

        public List<IdentificationField> GetAutonamingFields()
        {
            return new List<IdentificationField>();
        }

        public string GetFileName(FipIdentification identification)
        {
            return string.Empty;
        }

		/// <summary>
		/// Stores the text as given, without the character cleaning that Autonaming applies.
		/// </summary>
		public string CustomFileName { get; set; }

		/// <summary>
		/// Returns -1 because there is no custom field to order.
		/// </summary>
		public int CustomFieldOrder  => -1;

		public string GetFileName(FipIdentification identification, out bool valid)
        {
            valid = true;
            return string.Empty;
        }

        public string GetFileNameWithoutExtension(FipIdentification identification)
        {
            return string.Empty;
        }
    }
}
