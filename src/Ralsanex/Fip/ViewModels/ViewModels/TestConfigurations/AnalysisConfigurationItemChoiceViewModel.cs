/*
 * Holds one entry of a choice list: its fixed label, an optional image name and note, and whether
 * it is selected, with change notifications for the selection and for the note.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationItemChoiceViewModel : BaseViewModel
    {
        public static readonly string PropertySelected = "Selected";
        public static readonly string PropertyOptionalInfo = "OptionalInfo";
        private bool _selected;
        private string _optionalInfo;

        public AnalysisConfigurationItemChoiceViewModel(string name, bool selected)
        {
            Name = name;
            Selected = selected;
        }

        public string Name { private set; get; }
        public string Image { set; get; }
        public bool Selected
        {
            get { return _selected; }
            set { ChangeProperty(PropertySelected, value, ref _selected); }
        }
        public string OptionalInfo {
            get { return _optionalInfo; }
            set { ChangeProperty(PropertyOptionalInfo, value, ref _optionalInfo); }
        }
        /// <summary>
        /// Computed on each read from OptionalInfo; true when the note is neither null nor empty.
        /// </summary>
        public bool OptionalInfoVisible {
            get { return !string.IsNullOrEmpty(OptionalInfo); }
        }

        /// <summary>
        /// Returns the label, so controls that display items through ToString show Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
