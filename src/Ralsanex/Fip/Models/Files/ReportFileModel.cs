/*
 * A report file entry of the report archive, adding its path, creation date and description to the
 * name and modification date it inherits. The class uses opt-in JSON serialization, so only
 * members marked with JsonProperty go into the cached JSON. Each setter passes its property-name
 * constant to ChangeProperty.
 */
using System;
using Newtonsoft.Json;

namespace Ralsanex.Fip.Models.Files
{
    /// <summary>
    /// A report file of the report archive.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ReportFileModel : FileModel
    {
        public const string FilePathProperty = nameof(FilePath);
        public const string CreationDateProperty = nameof(CreationDate);
        public const string DescriptionProperty = nameof(Description);

        private string _filePath;
        private DateTime _creationDate;
        private string _description;

        /// <summary>
        /// Without this attribute, opt-in serialization would drop the property from the cached
        /// JSON.
        /// </summary>
        [JsonProperty]
        public string FilePath
        {
            get => _filePath;
            set => ChangeProperty(FilePathProperty, value, ref _filePath);
        }

        [JsonProperty]
        public DateTime CreationDate
        {
            get => _creationDate;
            set => ChangeProperty(CreationDateProperty, value, ref _creationDate);
        }

        [JsonProperty]
        public string Description
        {
            get => _description;
            set => ChangeProperty(DescriptionProperty, value, ref _description);
        }
    }
}
