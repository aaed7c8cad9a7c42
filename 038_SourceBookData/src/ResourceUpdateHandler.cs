/*
 * Lists, removes and installs book files for the resource update manager. Each step goes through
 * BookInfo, so removing or installing resets the shared book cache and fires
 * AvailableResourcesChanged.
 */
using System;
using System.Collections.ObjectModel;
using Bible.Common;
using Bible.Common.Resource;

namespace Source.BookData
{
    /// <summary>
    /// Resource handler used by the App resource update manager to facilitate adding
    /// and removing of a third party resource
    /// </summary>
    public class ResourceUpdateHandler : IResourceHandler
    {
        public Collection<IStudyResource> FindAvailableResources()
        {
            // Copies each cached book into a new collection, so adding to or removing from the
            // result leaves the BookInfo cache unchanged; a null book list yields an empty result.
            var result = new Collection<IStudyResource>();
            var books = BookInfo.FindAvailableBooks();
            if (books != null)
            {
                foreach (var bookInfo in books)
                {
                    result.Add(bookInfo);
                }
            }

            return result;
        }

        public void RemoveResource(string fileName)
        {
            BookInfo.DeleteSourceFile(fileName);
        }

        public void ApplyNewResource(string fromPath)
        {
            // Any path ending in "zip", ignoring case, is unpacked into the Books folder; any
            // other file is copied there under its own file name.
            if (fromPath.EndsWith("zip", StringComparison.OrdinalIgnoreCase))
            {
                ZipCompression.ExtractZipFile(fromPath, null,
                    System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(),
                                           BookInfo.GLOBALBOOKSFOLDER));
            }
            else
            {
                var filename = System.IO.Path.GetFileName(fromPath);
                var destPath = System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(),
                                      BookInfo.GLOBALBOOKSFOLDER, filename);
                // The Books folder does not exist before the first book arrives.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destPath));
                // Overwrite is true, so a file with the same name replaces the installed book.
                System.IO.File.Copy(fromPath, destPath, true);
            }

            // Clearing the cache here makes the next FindAvailableBooks call rescan and pick up
            // the new file.
            BookInfo.NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceAdded, null);
        }
    }
}
