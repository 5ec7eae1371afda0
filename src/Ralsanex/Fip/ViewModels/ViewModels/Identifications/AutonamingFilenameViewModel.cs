/*
 * Wraps one identification field as an entry in the automatic file-naming list, reading its id,
 * name, value and order straight from the field. The include flag is written through to the field
 * and also kept locally so that changes raise a notification.
 */
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    /// <summary>
    /// Holds the wrapped field for its whole life, so every edit made here lands on that same field
    /// object.
    /// </summary>
    public class AutonamingFilenameViewModel : NotifierObject
    {
        public static readonly string IncludeInFilenameProperty = "IncludeInFilename";

        private readonly IdentificationField _originalField;
        private bool _includeInFilename;

        public AutonamingFilenameViewModel(IdentificationField originalField)
        {
            _originalField = originalField;
            // Goes through the setter, so the field is written back with its own value and the
            // local copy starts in step with it.
            IncludeInFilename = originalField.IncludeInFilename;
        }

        public int Id
        {
            get { return _originalField.Id; }
        }

        /// <summary>
        /// A non-empty custom identifier wins over the field's name; a null or empty one falls back
        /// to Name.
        /// </summary>
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_originalField.CustomIdentifier))
                    return _originalField.CustomIdentifier;

                return _originalField.Name;
            }
        }

        public bool CanClose
        {
            // Only the custom-file-name field reports false, so that one entry cannot be closed
            // while every other entry can.
            get { return Id != (int)IdentificationEnum.CustomFileName;}
        }

        public bool IsActive
        {
            // An entry counts only when it is included and has text to contribute; an included
            // field with an empty value is inactive.
            get { return IncludeInFilename && !string.IsNullOrEmpty(Value); }
        }

        public string Value
        {
            get { return _originalField.Value; }
        }

        /// <summary>
        /// Reads and writes the field directly and raises no notification, so views see the new
        /// order only after they re-read it.
        /// </summary>
        public int Order
        {
            get { return _originalField.OrderInAutonaming; }
            set { _originalField.OrderInAutonaming = value; }
        }

        public bool IncludeInFilename
        {
            get { return _includeInFilename; }
            set
            {
                _originalField.IncludeInFilename = value;
                ChangeProperty(IncludeInFilenameProperty, value, ref _includeInFilename);
            }
        }
    }
}
