/*
 * Kinds of field in the user preferences.
 */
namespace FipMobile.Files.UserPrefs
{
    public enum UserPreferencesFieldType
    {
        Default = 0,
        Label = 1,
        HeaderLabel = 2,
        DoubleLabel = 3,
        DoubleLabelCommand = 4,
        DoubleLabelCommandPhone = 5,
        DoubleLabelCommandVersion = 6,
        DoubleLabelUri = 7,
        Uri = 8,
        Command = 9,
        Button = 10,
        /// <summary>
        /// Switch and SwitchButton equal Button (10), and PickerWithNote equals Picker (13), so
        /// these names cannot be told apart by value.
        /// </summary>
        Switch = Button,
        SwitchButton = Button,
        Picker = 13,
        PickerWithNote = Picker
    }
}
