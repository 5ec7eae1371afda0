/*
 * Runs a save action and turns any exception it throws into a SaveFileErrorCode, returning NoError
 * when it completes; DeleteFile deletes a file and ignores every failure.
 */
using Ralsanex.Fip.Models.Files;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ralsanex.Fip.Api.Files
{
    public static class SaveFileErrorHandler
    {
        public static SaveFileErrorCode Save(Action saveAction)
        {
            try
            {
                saveAction();
            }
            catch (COMException ex)
            {
                // ErrorCode holds the HRESULT; the listed codes map to fixed results and any other
                // code gives Unknown.
                switch (ex.ErrorCode)
                {
                    case -2147287035:
                    case -2147286960:
                        return SaveFileErrorCode.CanNotWriteFile;

                    case -2147286928:
                        return SaveFileErrorCode.FileNotFound;

                    default:
                        return SaveFileErrorCode.Unknown;
                }
            }
            catch (FileNotFoundException ex)
            {
                // Compares the exact message text; any other message gives Unknown.
                if (ex.Message == "Win32Exception")
                {
                    return SaveFileErrorCode.WinFormSaveException;
                }
                else
                {
                    return SaveFileErrorCode.Unknown;
                }
            }
            catch (DirectoryNotFoundException)
            {
                return SaveFileErrorCode.Unknown;
            }
            catch (PathTooLongException)
            {
                return SaveFileErrorCode.NameTooLong;
            }
            catch (IOException)
            {
                // FileNotFoundException, DirectoryNotFoundException and PathTooLongException
                // derive from IOException, so they must be caught above it; every other
                // IOException maps to NameMalformed.
                return SaveFileErrorCode.NameMalformed;
            }
            catch (UnauthorizedAccessException)
            {
                return SaveFileErrorCode.CanNotWriteFile;
            }
            catch (Exception)
            {
                return SaveFileErrorCode.Unknown;
            }

            return SaveFileErrorCode.NoError;
        }

        public static void DeleteFile(string filePath)
        {
            try
            {
                // A missing file does not throw here, and any other failure is swallowed, so the
                // caller gets no sign that the file remains.
                File.Delete(filePath);
            }
            catch (Exception)
            { }
        }
    }
}
