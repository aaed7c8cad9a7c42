using System;
using System.Collections.ObjectModel;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;


namespace Bible.Common
{
    /// <summary>
    /// Extracts archives with SharpZipLib.
    /// </summary>
    static public class ZipCompression
    {
        /// <summary>
        /// Extracts a zip archive
        /// </summary>
        /// <param name="archiveFilenameIn"></param>
        /// <param name="password"></param>
        /// <param name="outFolder"></param>
        /// <returns></returns>
        static public Collection<string> ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
        {
            Collection<string> returnee = new Collection<string>();
            ZipFile zf = null;

            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);

                // Applied only when given, so an empty string means no password.
                if (!String.IsNullOrEmpty(password))
                    zf.Password = password;

                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                        continue; // Ignore directories

                    string entryFileName = zipEntry.Name;

                    byte[] buffer = new byte[4096];
                    Stream zipStream = zf.GetInputStream(zipEntry);

                    // Manipulate the output filename here as desired.
                    String fullZipToPath = Path.Combine(outFolder, entryFileName);

                    // Skip entries that would be written outside the output folder
                    string rootFolder = Path.GetFullPath(String.IsNullOrEmpty(outFolder) ? "." : outFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // Entries whose full path leaves the output folder are skipped without error.
                    if (!Path.GetFullPath(fullZipToPath).StartsWith(rootFolder, StringComparison.OrdinalIgnoreCase))
                        continue;

                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking
                    // to a buffer the full size of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }

                    // Add the path of the file to the collection
                    returnee.Add(fullZipToPath);
                }
            }
            finally
            {
                if (zf != null)
                {
                    // The ZipFile then closes the file stream opened above, even when extraction
                    // fails.
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }

            return returnee;
        }
    }
}
