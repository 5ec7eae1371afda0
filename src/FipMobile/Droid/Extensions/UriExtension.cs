/*
 * Extension methods that turn an Android Uri into a file-system path the rest of the app can open.
 * GetPath is the main entry point. On API 19 and later it recognizes document-provider Uris by
 * their authority (external storage, downloads, media, Drive). It maps each one to a path, either
 * by building it from the document id or by querying the "_data" column through GetDataColumn.
 * Plain content Uris also go through GetDataColumn; if that yields nothing, GetEmailFilePath
 * copies the stream into the app cache directory, and Drive documents are copied there the same
 * way by GetDriveFilePath. Every lookup uses the app context from Device.Current, so that context
 * must be available before these run.
 */
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Provider;
using Java.IO;
using Android.OS;
using Context = Android.Content.Context;
using Uri = Android.Net.Uri;

using Device = Ralsanex.Mvvm.RunningDevice;

namespace FipMobile.Droid.Extensions
{
    static class UriExtension
    {
        /// <summary>
        /// LEGACY - use GetPath instead
        /// </summary>
        public static string GetRealPathFromUri(this Uri contentUri)
        {
            // result starts empty so that every branch that finds nothing ends in the fallback to
            // the Uri's own Path below.
            var result = string.Empty;
            var cursor = Device.Current.GetAppContext<Context>().ContentResolver.Query(contentUri, null, null, null, null);
            if (cursor != null)
            {
                // A column index of -1 means the provider does not expose the MediaStore data
                // column, which leaves result empty.
                var index = cursor.GetColumnIndex(MediaStore.MediaColumns.Data);

                if (index != -1)
                {
                    // Only the first row is read; its value is used as the path when it is not
                    // null or empty.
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

            // Covers a null cursor, a missing column and an empty column value alike.
            if (string.IsNullOrEmpty(result))
            {
                result = contentUri.Path;
            }

            return result;
        }

        /// <summary>
        /// Gets full path from uri
        /// If something goes wrong, it will most likely return null
        /// </summary>
        /// <returns>The path.</returns>
        /// <param name="contentUri">Content URI.</param>
        public static string GetPath(this Uri contentUri)
        {
            // Document Uris and DocumentsContract exist only from API level 19, so older devices
            // skip straight to the scheme checks below.
            var isKitKat = (int)Build.VERSION.SdkInt >= 19;

            // DocumentProvider
            if (isKitKat && DocumentsContract.IsDocumentUri(Device.Current.GetAppContext<Context>(), contentUri))
            {
                // ExternalStorageProvider
                var docId = DocumentsContract.GetDocumentId(contentUri);
                // Document ids from this provider have the form "type:relative path". For example,
                // "primary:Download/a.cfg" gives type "primary" and split[1] "Download/a.cfg",
                // which returns "<external storage>/Download/a.cfg". Any other type falls through
                // to the generic content handling below.
                if (IsExternalStorageDocument(contentUri))
                {
                    var split = docId.Split(':');
                    var type = split[0];

                    if (type.Equals("primary", StringComparison.OrdinalIgnoreCase))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                    // The "home" type is mapped into the Documents folder of external storage.
                    if ("home".Equals(type, StringComparison.OrdinalIgnoreCase)) // Workaround for Galaxy S10
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/Documents/" + split[1];
                    }
                }
                // DownloadsProvider
                else if (IsDownloadsDocument(contentUri))
                {
                    var id = docId;
                    long numericId;
                    if (long.TryParse(id, out numericId))
                    {
                        var contentUri2 = ContentUris.WithAppendedId(Uri.Parse("content://downloads/public_downloads"),
                                                                     numericId);
                        return GetDataColumn(contentUri2, null, null);
                    }
                }
                // MediaProvider
                else if (IsMediaDocument(contentUri))
                {
                    // Media ids look like "image:42": the part before the colon selects the
                    // MediaStore table and split[1] is the row id bound to the "_id=?" selection.
                    var docId2 = DocumentsContract.GetDocumentId(contentUri);
                    var split = docId2.Split(':');
                    var type = split[0];

                    Android.Net.Uri contentUri2;
                    if (type == "image")
                    {
                        contentUri2 = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if (type.Equals("video"))
                    {
                        contentUri2 = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if (type.Equals("audio"))
                    {
                        contentUri2 = MediaStore.Audio.Media.ExternalContentUri;
                    }
                    else
                    {
                        // Unknown media types leave contentUri2 null, so no query is made and the
                        // Uri falls through to the generic content branch below.
                        contentUri2 = null;
                    }

                    var selection = "_id=?";
                    var selectionArgs = new string[]
                    {
                        split[1]
                    };

                    if (contentUri2 != null)
                    {
                        return GetDataColumn(contentUri2, selection, selectionArgs);
                    }
                }
                else if(IsGoogleDriveUri(contentUri)) 
                {
                    return GetDriveFilePath(contentUri);
                }
            }

            // Reached by non-document Uris and by document Uris that none of the branches above
            // resolved.
            if (contentUri.Scheme.Equals("content", StringComparison.InvariantCultureIgnoreCase))
            {
                var result =  GetDataColumn(contentUri, null, null);

                // When the provider has no usable _data value, the content is copied to the cache
                // instead, and the copy's path is returned.
                if(string.IsNullOrEmpty(result))
                {
                    result = GetEmailFilePath(contentUri);
                }

                return result;
            }

            if (contentUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                return contentUri.Path;
            }

            // Any scheme other than content or file yields null.
            return null;
        }

        /// <summary>
        /// Queries only the "_data" column and returns the first row's value. It returns null when
        /// the query gives no cursor, no rows or no such column. The finally block closes the
        /// cursor on every path, including the early return.
        /// </summary>
        private static string GetDataColumn(Uri uri, string selection, string[] selectionArgs)
        {
            var column = "_data";
            string[] projection = 
            {
                column
            };

            Android.Database.ICursor cursor = null;
            try
            {
                cursor = Device.Current.GetAppContext<Context>().ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    var columnIndex = cursor.GetColumnIndex(column);
                    if (columnIndex >= 0)
                    {
                        return cursor.GetString(columnIndex);
                    }
                }
            }
            finally
            {
                cursor?.Close();
            }
            return null;
        }

        // Gets the email attachments filepath. 
        // Warning: this method only works after downloading the entire file from the email, which is inherently slow... 
        private static string GetEmailFilePath(Uri uri)
        {
            // The streams and path are declared outside the try so the catch block can close them
            // and remove a partial copy.
            System.IO.Stream input = null;
            Java.IO.FileOutputStream output = null;
            string path = null;

            try
            {
                var scheme = uri.Scheme;
                String fileName = null;

                // A file Uri takes its name from the last path segment; GetPath, the caller shown,
                // only reaches this method with content Uris.
                if (scheme.Equals("file"))
                {
                    var pathSegments = uri.PathSegments;
                    if (pathSegments.Count > 0)
                    {
                        fileName = pathSegments[pathSegments.Count - 1];
                    }
                }
				else if (scheme.Equals("content"))
				{
					// The display name is passed through Path.GetFileName, so any directory part
					// is dropped and the copy lands directly in the cache directory.
					var cursor = Device.Current.GetAppContext<Context>().ContentResolver.Query(uri, new String[] { "_display_name" }, null, null, null);
					cursor.MoveToFirst();
					int nameIndex = cursor.GetColumnIndex("_display_name");
					if (nameIndex >= 0)
					{
						fileName = System.IO.Path.GetFileName(cursor.GetString(nameIndex));
					}
				}
				else
				{
					// Other schemes return an empty string, and no copy is made.
					return string.Empty;
				}

				// The copy is written to <cache dir>/<display name>, replacing any earlier file of
				// that name.
				path = new Java.IO.File(Device.Current.GetAppContext<Context>().CacheDir + "/" + fileName).ToString();

				input = Device.Current.GetAppContext<Context>().ContentResolver.OpenInputStream(uri);
				output = new Java.IO.FileOutputStream(path);

				byte[] buffer = new byte[4096];
				int size;

				// Copies 4096 bytes at a time until Read returns 0, so the whole attachment is
				// read before the path is returned.
				while ((size = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, size);
				}

				output.Close();
				input.Close();
			}
			catch (Exception)
			{
				if (input != null)
				{
                    try
                    {
                        input.Close();
                    }
                    catch { }
				}

				if (output != null)
				{
                    try
                    {
                        output.Close();
                    }
                    catch (Exception) { }
				}

                // On any failure, both streams are closed, with errors from Close ignored, and the
                // partially written cache file is deleted.
                if(!string.IsNullOrEmpty(path))
                {
                    new Java.IO.File(path).Delete();
                }
			}

			return path;
        }

        /// <summary>
        /// Reads the display name from the provider's first row, then streams the content into
        /// &lt;cache dir&gt;/&lt;name&gt;. Errors during the copy are only written to the console,
        /// and the cache path is returned either way.
        /// </summary>
        private static string GetDriveFilePath(Uri uri)
        {
            var returnUri = uri;
            var context = Device.Current.GetAppContext<Context>();
            var returnCursor = context.ContentResolver.Query(returnUri, null, null, null, null);
            /*
        * Get the column indexes of the data in the Cursor,
        *     * move to the first row in the Cursor, get the data,
        *     * and display it.
        * */
            var nameIndex = returnCursor.GetColumnIndex(OpenableColumns.DisplayName);
            var sizeIndex = returnCursor.GetColumnIndex(OpenableColumns.Size);
            returnCursor.MoveToFirst();
            // GetFileName keeps only the last segment of the display name, so the file stays
            // inside the cache directory.
            var name = System.IO.Path.GetFileName(returnCursor.GetString(nameIndex));
            var size = returnCursor.GetLong(sizeIndex);
            var file = new Java.IO.File(Device.Current.GetAppContext<Context>().CacheDir + "/" + name);
            try
            {
                var inputStream = context.ContentResolver.OpenInputStream(returnUri);
                var outputStream = new Java.IO.FileOutputStream(file);
                var read = 0;

                var buffers = new byte[4096];

                while ((read = inputStream.Read(buffers, 0, buffers.Length)) > 0)
                {
                    outputStream.Write(buffers, 0, read);
                }
                inputStream.Close();
                outputStream.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);


            }
            return file.Path;
        }

        /// <summary>
        /// Counts bytes by reading the stream to its end in 4096-byte chunks; for example, a
        /// 10,000-byte stream is read as 4096 + 4096 + 1808. A seekable stream is rewound to 0
        /// first and restored to its original position afterwards, even if Read throws. A
        /// non-seekable stream is counted from its current position and left at its end.
        /// </summary>
        public static long GetStreamLength(Stream stream)
        {
            long length = 0;
            long initialPosition = 0;

            if (stream.CanSeek)
            {
                initialPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                var bytesRead = 0;
                var bytes = new byte[4096];
                while ((bytesRead = stream.Read(bytes, 0, 4096)) > 0)
                {
                    length += bytesRead;
                }
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = initialPosition;
                }
            }

            return length;
        }

        /// <summary>
        /// This and the two checks below compare the Uri authority exactly and case-sensitively
        /// against a fixed provider authority; a null authority yields false.
        /// </summary>
        public static bool IsExternalStorageDocument(Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public static bool IsDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool IsMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// Drive content matches either of two authorities.
        /// </summary>
        private static bool IsGoogleDriveUri(Uri uri)
        {
            return "com.google.android.apps.docs.storage".Equals(uri.Authority) || "com.google.android.apps.docs.storage.legacy".Equals(uri.Authority);
        }
    }
}
