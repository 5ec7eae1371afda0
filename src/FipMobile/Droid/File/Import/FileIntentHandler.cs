/*
 * Handles files that reach the app through Android intents or the file chooser and passes them to
 * the import and open logic of the MainEntranceImporter base class. Incoming Uris are turned into
 * paths with the GetPath extension; for content Uris, the content may first be copied into a
 * temporary file by GetTmpFilePathFromContentUri. Single files go to ImportFile. Several shared
 * files go to ImportFiles, whose per-file statuses are merged into one success or error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Java.Util;
using Ralsanex.Fip.Models.UserMessages;
using Device = Ralsanex.Mvvm.RunningDevice;
using Uri = Android.Net.Uri;
using FipMobile.Droid.Extensions;
using FipMobile.File.Import;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.Droid.File.Import
{
    class FileIntentHandler : MainEntranceImporter
    {
        public FileIntentHandler(TestConfigImportService testConfigImportService, CMax2ImportService cmax2ImportService, FipKeyImportService fipKeyImportService, IUserMessageHandler userMessageViewModel) : base(testConfigImportService, cmax2ImportService, fipKeyImportService, userMessageViewModel)
        {
        }

        /// <summary>
        /// The two checks on the resolved path run independently, so a file accepted by both is
        /// imported and then opened.
        /// </summary>
        public void ImportOrOpenFromIntent(Intent intent)
        {
            Uri uri = null;

            if(intent.Extras != null)
            {
                // Might be multiple URIs
                if(intent.Extras.GetParcelable(Intent.ExtraStream) is Uri parcelableUri)
                    uri = parcelableUri;
            }

            // A URI in the intent data takes precedence over the extras.
            if(intent.Data != null)
            {
                uri = intent.Data;
            }

            var fileName = uri.GetPath();

            if(CanImportFile(fileName))
            {
                ImportFilesFromIntent(intent);
            }

            if(CanOpenFile(fileName))
            {
                OpenFile(fileName);
            }
        }

        /// <summary>
        /// With extras, a stream list in EXTRA_STREAM takes priority and goes to
        /// ImportMultipleFiles; otherwise the single EXTRA_STREAM Uri is resolved and imported.
        /// Without extras, the intent's data Uri is used.
        /// </summary>
        public void ImportFilesFromIntent(Intent intent)
        {
            Uri uri = null;
            ArrayList filesList = null;
            string text = null;

            if (intent.Extras != null)
            {
                uri = intent.Extras.GetParcelable(Intent.ExtraStream) as Uri;
                text = intent.Extras.GetString(Intent.ExtraText);
                filesList = intent.Extras.Get(Intent.ExtraStream) as ArrayList;
            }
            else
            {
                uri = intent.Data;
                text = GetTmpFilePathFromContentUri(uri, Device.Current.GetAppContext<Context>());
            }

            if (filesList != null)
            {
                ImportMultipleFiles(filesList);
                return;
            }

            var fileName = uri.GetPath();
            ImportFile(fileName, false, true);
        }

        /// <summary>
        /// Each list entry is cast to string and treated as a file name. A message listing every
        /// source name, one per line, is shown only when no model reports an error. Otherwise the
        /// collected localized errors are shown, or a single generic message when more than 15
        /// files failed.
        /// </summary>
        void ImportMultipleFiles(ArrayList filesList)
        {
            var fileNames = new List<string>();

            for (var i = 0; i < filesList.Size(); i++)
            {
                var fileName = (string)filesList.Get(i);
                fileNames.Add(fileName);
            }

           var fileImportModels =  ImportFiles(fileNames);

            var errors = string.Empty;
            var errorCounter = 0;
            var successfulImports = string.Empty;

            foreach(var fileModel in fileImportModels)
            {
                if (fileModel.ImportStatus != FileImportModel.FileImportStatus.Success)
                {
                    errors += fileModel.LocalizedImportStatus + "\n";
                    errorCounter++;
                }

                successfulImports += fileModel.SourceFileName;
                successfulImports += System.Environment.NewLine;
            }

            if(string.IsNullOrEmpty(errors))
            {
                // Removes the newline characters appended after the last name.
                successfulImports = successfulImports.TrimEnd(System.Environment.NewLine.ToCharArray());
                DisplayFileImportSucces(successfulImports);
            }
            else
            {
                if(errorCounter > 15)
                {
                    DisplayFileImportError(Resources.CannotImportManyFiles);
                }
                else
                {
                    DisplayFileImportError(errors);
                }    
            }            
        }

        // Import file from Android URI
        public void ImportFileFromAndroidUri(Uri uri)
        {
            // File Uris are used directly, and content Uris are copied to a temp file that is
            // deleted after import. If the copy yields an empty string, the Uri path is used and
            // nothing is deleted. Any other scheme leaves path empty.
            var path = string.Empty;
            var shouldDeleteFile = false;
            var shouldDisplayStatus = true;

            switch (uri.Scheme)
            {
                case "file":
                    path = uri.Path;
                    break;

                case "content":
                    path = GetTmpFilePathFromContentUri(uri, Device.Current.GetAppContext<Context>());
                    if (string.Empty == path)
                    {
                        path = uri.Path;
                    }
                    else
                    {
                        shouldDeleteFile = true;
                    }
                    break;
            }

            ImportFile(path, shouldDisplayStatus, false);

            // The file should only be deleted if a new tmp file was created
            if (shouldDeleteFile && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

        /// <summary>
        /// Copies the content behind uri into the system temp directory under its display name and
        /// returns that path. It returns an empty string when the query gives no cursor or no rows,
        /// or when the copy fails; in the failure case the partial file is removed. Callers treat
        /// the empty string as "no temp file created".
        /// </summary>
        static string GetTmpFilePathFromContentUri(Uri uri, Context context)
        {
            ICursor cursor = Device.Current.GetAppContext<Context>().ContentResolver.Query(uri, new[] { "_display_name", "_data" }, null, null, null);
            if (cursor == null)
            {
                return string.Empty;
            }

            // Moves to the first row; a cursor with no rows makes the method return an empty
            // string.
            cursor.MoveToNext();
            if (cursor.Count <= 0)
            {
                return string.Empty;
            }

            var filename = Path.GetFileName(cursor.GetString(cursor.GetColumnIndex("_display_name")));
            var path = Path.Combine(System.IO.Path.GetTempPath(), filename);

            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }

            // The target file is created, or truncated if it already exists, before any content is
            // read.
            var stream = System.IO.File.Create(path);
            cursor.Close();
            cursor.Dispose();

            try
            {
                var input = context.ContentResolver.OpenInputStream(uri);
                input.CopyTo(stream);
                input.Close();
                stream.Close();
            }
            catch (Exception ex)
            {
                Ralsanex.Mvvm.Log.LogException(cursor, ex);
                stream.Close();

                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                path = string.Empty;
            }

            return path;
        }

        /// <summary>
        /// Same lookup as the GetRealPathFromUri extension: the _data column of the first row,
        /// falling back to the Uri's own path.
        /// </summary>
        string GetRealPathFromUri(Uri contentUri)
        {
            var result = string.Empty;
            var cursor = Device.Current.GetAppContext<Context>().ContentResolver.Query(contentUri, null, null, null, null);
            if (cursor != null)
            {
                var index = cursor.GetColumnIndex(MediaStore.MediaColumns.Data);

                if (index != -1)
                {
                    cursor.MoveToFirst();
                    var text = cursor.GetString(index);

                    if (string.IsNullOrEmpty(text))
                    {
                        result = contentUri.Path;
                    }
                    else
                    {
                        result = text;
                    }
                }
                cursor.Close();
            }

            if (string.IsNullOrEmpty(result))
            {
                result = contentUri.Path;
            }

            return result;
        }
    }
}
