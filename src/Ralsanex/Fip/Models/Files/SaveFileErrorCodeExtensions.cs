/*
 * Turns a save error code into the message shown to the user, with a generic message for codes it
 * does not name.
 */
namespace Ralsanex.Fip.Models.Files
{
    public static class SaveFileErrorCodeExtensions
    {
        /// <summary>
        /// Message shown to the user when a file could not be saved.
        /// </summary>
        public static string AsString(this SaveFileErrorCode errorCode)
        {
            switch (errorCode)
            {
                // Ok, and NoError with the same value, yields an empty string, not null.
                case SaveFileErrorCode.Ok: return string.Empty;
                case SaveFileErrorCode.PathTooLong: return "The file path is too long.";
                case SaveFileErrorCode.NameTooLong: return "The file name is too long.";
                case SaveFileErrorCode.NameMalformed: return "The file name is not valid.";
                case SaveFileErrorCode.CanNotWriteFile: return "The file could not be written.";
                case SaveFileErrorCode.FileNotFound: return "The file was not found.";
                // UnknownError, WinFormSaveException and any out-of-range cast, such as
                // (SaveFileErrorCode)42, land here.
                default: return "The file could not be saved.";
            }
        }
    }
}
