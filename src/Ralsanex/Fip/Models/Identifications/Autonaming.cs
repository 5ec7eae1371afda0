using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
	using Optical = Ralsanex.Fip.Resources.Properties.Optical;

	/// <summary>
	/// Manages the filename using the identification data.
	/// </summary>
	public class Autonaming : NotifierObject, IAutonaming
	{
		#region Constants and members

		/// <summary>
		/// Set in the static constructor below, not at declaration.
		/// </summary>
		public static readonly string PropertyFilename;
		public static readonly string PropertyFilenameValid;
		public static readonly int MaxFilenameLenght;
		public static readonly int MaxFilenameLenghtWithoutExtension;

		private List<IdentificationField> _allFields;
		private IdentificationField _customFileName;
		private readonly IFileService _fileService;
		private readonly IIdentificationRepository _identificationRepository;
		private bool _filenameValid;
		private string _filename;
		/// <summary>
		/// Keys are the separator strings and values their localized labels; the empty key means no
		/// separator.
		/// </summary>
		public static readonly Dictionary<string, string> Separators;

		/// <summary>
		/// Invalid characters are removed, not replaced.
		/// </summary>
		const string replaceValue = "";

		/// <summary>
		/// These chars will be catched in the check done when the user tap a identification field
		/// </summary>
		private const string invalidChars = "[?:\\\\/*\"<>|\\t|\\n|\\r\\0]";

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="Autonaming" /> class.
		/// </summary>
		/// <param name="fileService">The file service.</param>
		/// <param name="identificationRepository"></param>
		public Autonaming(IFileService fileService, IIdentificationRepository identificationRepository)
		{
			_fileService = fileService;
			_identificationRepository = identificationRepository;
			// Built from the stored identification, so the fields and filename are ready as soon
			// as the object exists.
			Refresh(_identificationRepository.Identification);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the Custom file name shown in the custom field of autonaming
		/// </summary>
		public string CustomFileName
		{
			get => _customFileName.Value;
			set
			{
                    // Cleaned before Validate, which has the last word on the stored value.
                    value = CleanValue(value);
                    _customFileName.Value = _customFileName.Validate(value);
				
			}
		}


		/// <summary>
		/// Gets the complete filename using the current identification.
		/// </summary>
		public string Filename
		{
			get => _filename;
			private set => this.ChangeProperty(PropertyFilename, value, ref _filename);
		}

		public string FilenameWithoutExtension
		{
			get { return GetFileNameWithoutExtension(Filename); }
		}

		/// <summary>
		/// Mark the filename as invalid when too long to be valid 127 chars
		/// </summary>
		public bool FilenameValid
		{
			get => _filenameValid;
			private set => this.ChangeProperty(PropertyFilenameValid, value, ref _filenameValid);
		}
        
        /// <summary>
        /// Needs a successful Refresh to have set the custom field.
        /// </summary>
        public int CustomFieldOrder => _customFileName.OrderInAutonaming;

        #endregion

        static Autonaming()
		{
			PropertyFilename = "Filename";
			PropertyFilenameValid = "FilenameValid";
			MaxFilenameLenght = 127;
			// 127 - 5 - 1 = 121, leaving room for ".cmax2".
			MaxFilenameLenghtWithoutExtension = MaxFilenameLenght - "cmax2".Length - 1;
			Separators = new Dictionary<string, string>
			{
				{"_", Optical.OpticalResources.Get("AutonamingSeparatorUnderScore")},
				{" ", Optical.OpticalResources.Get("AutonamingSeparatorSpace")},
				{"-", Optical.OpticalResources.Get("AutonamingSeparatorDash")},
				{".", Optical.OpticalResources.Get("AutonamingSeparatorDot")},
				{string.Empty, Optical.OpticalResources.Get("AutonamingSeparatorNone")},
			};
		}

		#region public methods

		/// <summary>
		/// Refreshes the current filename using the active identification fields.
		/// </summary>
		/// <param name="identification"></param>
		public void Refresh(FipIdentification identification)
		{
			// On failure the error is logged, and Filename and FilenameValid keep their former
			// values.
			try
			{
				//Filter out "None" fields
				_allFields = identification.GetNonEmptyFields().Where(x => x.Id != (int) IdentificationEnum.ConnectorType).ToList();
				_customFileName = _allFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.CustomID);
                // With no non-empty custom field, the Custom field joins the list emptied, so
                // CustomFileName has a field to read and write.
                if (_customFileName == null)
                {
                    _customFileName = identification.FindField(IdentificationEnum.Custom);
                    _customFileName.Value = string.Empty;
                    _allFields.Add(_customFileName);
                }

                bool valid;
                Filename = GetFileName(identification, out valid);
				FilenameValid = valid;
			}
			catch (Exception e)
			{
				Log.LogException(this, e);
			}
		}

		/// <summary>
		/// Returns a list of all the identification fields that appear in the autonaming.
		/// </summary>
		/// <returns></returns>
		public List<IdentificationField> GetAutonamingFields()
		{
			// A copy: callers can change the list but not _allFields; the fields themselves are
			// shared.
			return _allFields.ToList();
		}

		public List<IdentificationField> GetUsedAutonamingFields()
		{
			// Only the fields included in the filename, in their autonaming order.
			return _allFields.Where(x => x.IncludeInFilename).OrderBy(x => x.OrderInAutonaming).ToList();
		}
		
		/// <summary>
		/// Function provided for reference implementation 
		/// </summary>
		/// <param name="identification"></param>
		/// <returns></returns>
		public string GetFileName(FipIdentification identification)
		{
			bool valid;
			return GetFileName(identification, out valid);
		}

        /// <summary>
        /// Function provided for reference implementation
        /// </summary>
        /// <param name="identification"></param>
        /// <returns></returns>
        public string GetFileNameWithoutExtension(FipIdentification identification)
		{
			var filename = GetFileName(identification);
			return GetFileNameWithoutExtension(filename);
		}

		/// <summary>
		/// Gets the filename of the current autonaming.
		/// </summary>
		public string GetFileName(FipIdentification identification, out bool valid)
		{
			// Without increment, the name is always reported as valid.
			if (!identification.SupportIncrement)
			{
				valid = true;
				return FileNamePreviewer.GetTestName(identification);
			}
			
			// The incremented name is worked out against the stored identification, not only the
			// one passed in.
			var storedIdentification = _identificationRepository.Identification;
			return FileNamePreviewer.GetIncrementedFileName(identification, storedIdentification, out valid);
		}

		public string GetTestName(FipIdentification identification)
		{
			return FileNamePreviewer.GetTestName(identification);
		}
		
		/// <summary>
		/// Adds the extension .cmax2 to the filename
		/// </summary>
		/// <param name="fileNameWithoutExtension"></param>
		/// <returns></returns>
		public static string AddExtension(string fileNameWithoutExtension)
		{
			return string.Format("{0}.{1}", fileNameWithoutExtension, "cmax2");
		}

		/// <summary>
		/// Regex.Replace throws on null input, so the value must not be null.
		/// </summary>
		public static string CleanValue(string valueToClean)
		{
			var cleanValue = new Regex(invalidChars).Replace(valueToClean, replaceValue);
			return cleanValue;
		}

		public static bool FileNameToLong(string fileName)
		{
			// Counts the extension; exactly 127 characters is still allowed.
			return fileName.Length > MaxFilenameLenght;
		}

		public static string ClampFileName(string fileName)
		{
			var lenghtNeeded = MaxFilenameLenghtWithoutExtension;
			if (fileName.EndsWith("cmax2"))
			{
				// Math.Max keeps the cut at zero for a name that is only the extension.
				fileName = fileName.Substring(0, Math.Max(0, fileName.Length - "cmax2".Length - 1));
			}
			// A 200-character name keeps its first 121 characters plus ".cmax2", 127 in all.
			return AddExtension(fileName.Substring(0, Math.Min(lenghtNeeded, fileName.Length)));
		}

        public string GetFileNameWithoutExtension(string filename)
        {
            return _fileService.GetFileNameWithoutExtension(filename);
        }

		#endregion
	}
}
