using System;
using System.IO;
using System.Linq;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Api.FipKey.Models;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.FipKey
{
    /// <summary>
    /// Finds the imported FIP key of a probe: a verified key whose serial number is the probe's.
    /// </summary>
    public class FipKeyImporter
    {
        private readonly IFilesInfo _filesInfo;
        private readonly FileFipKeyRepository _repository;

        public FipKeyImporter(IFilesInfo filesInfo, FileFipKeyRepository repository)
        {
            _filesInfo = filesInfo;
            _repository = repository;
        }

        /// <summary>
        /// The key of the probe; null when no verified key names its serial number.
        /// </summary>
        public CMaxFipKey FindKey(string serialNumber)
        {
            var directory = _filesInfo.FipKeyDirectoryPath;
            // Returns null when the serial is empty or the key directory is unset or missing.
            if (string.IsNullOrEmpty(serialNumber) || string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return null;
            }

            // Only the top-level .mkey files are searched. The first verified file holding a
            // matching key wins.
            foreach (var file in Directory.GetFiles(directory, "*.mkey"))
            {
                CMaxFipKeyData data;
                try
                {
                    data = _repository.OpenFromAbsolutePath(file);
                }
                catch (IOException e)
                {
                    Log.LogException(this, e);
                    continue;
                }

                if (data == null || !data.IsVerified)
                {
                    continue;
                }

                // Compares trimmed serials, ignoring case. A key with a null serial never matches.
                var key = data.Keys.FirstOrDefault(x => string.Equals(x.SerialNumber?.Trim(), serialNumber.Trim(), StringComparison.OrdinalIgnoreCase));
                if (key != null)
                {
                    return key;
                }
            }

            return null;
        }
    }
}
