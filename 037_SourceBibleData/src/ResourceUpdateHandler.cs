using System;
using System.Collections.ObjectModel;
using Bible.Common;
using Bible.Common.Resource;

namespace Source.BibleData
{
    /// <summary>
    /// Notify Instant Update source about available Bibles.
    /// </summary>
    public class ResourceUpdateHandler : IResourceHandler
    {
        /// <summary>
        /// Returns a collection of all <see cref="IStudyResource"/> this handler contains.
        /// </summary>
        /// <returns>List of resources.</returns>
        public Collection<IStudyResource> FindAvailableResources()
        {
            // Always returns a collection, empty when no Bibles are found or the lookup returns
            // null.
            Collection<IStudyResource> resources = new Collection<IStudyResource>();
            Collection<BibleInfo> bibles = BibleInfo.FindAvailableBibles();
            if (bibles != null)
            {
                foreach (BibleInfo bible in bibles)
                {
                    resources.Add(bible);
                }
            }
            return resources;

        }


        /// <summary>
        /// Remove the file or folder.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void RemoveResource(string fileName)
        {
            BibleInfo.DeleteSourceFile(fileName);
        }


        /// <summary>
        /// Apply the resource.
        /// </summary>
        /// <param name="fromPath">File, copied to temporary folder.</param>
        public void ApplyNewResource(string fromPath)
        {
            Collection<string> installedFiles;
            // Check if this file is compressed.
            if (fromPath.EndsWith("zip", StringComparison.OrdinalIgnoreCase))
            {
                // Extract to data folder.
                installedFiles = ZipCompression.ExtractZipFile(fromPath, null, System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Bibles"));
            }
            else
            {
                // Copy to Bible data folder.
                string bibleName = System.IO.Path.GetFileName(fromPath);
                // Only the file name is kept, so the copy always lands directly in the Bibles
                // folder under the application root.
                string toFile = System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Bibles", bibleName);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(toFile));
                // Overwrite is true, so an existing Bible file with the same name is replaced
                // without an error.
                System.IO.File.Copy(fromPath, toFile, true);
                installedFiles = new Collection<string> { toFile };
            }

            // Listeners are notified only after the extract or copy returns; if either throws, no
            // notification is sent. Each notification names the installed file, so a selected
            // Bible that was replaced is read again.
            foreach (string installedFile in installedFiles)
            {
                BibleInfo.NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceAdded, new BibleInfo(installedFile));
            }
        }


    }
}
