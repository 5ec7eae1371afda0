/*
 * Outcome of a save check; NoError and Unknown are aliases of Ok and UnknownError.
 */
namespace Ralsanex.Fip.Models.Files
{
    public enum SaveFileErrorCode
    {
        Ok = 0,
        UnknownError = 1,
        PathTooLong = 2,
        NameTooLong = 3,
        NameMalformed = 4,
        CanNotWriteFile = 5,
        FileNotFound = 6,
        WinFormSaveException = 7,
        NoError = Ok,
        Unknown = UnknownError
    }
}
