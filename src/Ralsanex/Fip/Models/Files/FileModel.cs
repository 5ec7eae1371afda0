using System;
using Newtonsoft.Json;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Files
{
    /// <summary>
    /// A file of a repository as a list shows it (kept in the archive cache as JSON).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FileModel : NotifierObject
    {
        /// <summary>
        /// Names given to change notification; nameof keeps them matching the properties.
        /// </summary>
        public const string FileNameProperty = nameof(FileName);
        public const string FileLastModificationDateProperty = nameof(FileLastModificationDate);

        private string _fileName;
        private DateTime _fileLastModificationDate;

        /// <summary>
        /// OptIn: only members marked JsonProperty reach the JSON, so the notifier's other state is
        /// left out.
        /// </summary>
        [JsonProperty]
        public string FileName
        {
            get => _fileName;
            set => ChangeProperty(FileNameProperty, value, ref _fileName);
        }

        [JsonProperty]
        public DateTime FileLastModificationDate
        {
            get => _fileLastModificationDate;
            set => ChangeProperty(FileLastModificationDateProperty, value, ref _fileLastModificationDate);
        }
    }
}
