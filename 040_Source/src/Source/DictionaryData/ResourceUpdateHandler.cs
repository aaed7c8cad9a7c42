using System;
using System.Collections.ObjectModel;
using System.IO;
using Bible.Common;
using Bible.Common.Resource;

namespace Source.DictionaryData
{
	/// <summary>
	/// This class implements the resource update functionality for the dictionary sources
	/// </summary>
	public class ResourceUpdateHandler : IResourceHandler
	{
		#region IResourceHandler Members

		/// <summary>
		/// Finds the available resources.
		/// </summary>
		/// <returns>The available resources</returns>
		public Collection<IStudyResource> FindAvailableResources()
		{
			// A new collection is returned, so adding to or removing from it leaves the dictionary
			// cache unchanged. The items themselves are the cached objects.
			Collection<IStudyResource> resource = new Collection<IStudyResource>();
			Collection<DictionaryInfo> discdictionaries = DictionaryInfo.FindAvailableDictionaries();
			if (discdictionaries != null)
			{
				foreach (DictionaryInfo info in discdictionaries)
				{
					resource.Add(info);
				}
			}
			return resource;
		}

		/// <summary>
		/// Removes the resource.
		/// </summary>
		/// <param name="fileName">The resource to remove</param>
		public void RemoveResource(String fileName)
		{
			DictionaryInfo.DeleteSourceFile(fileName);
		}

		/// <summary>
		/// Applies the new resource.
		/// </summary>
		/// <param name="fromPath">The source path of the new resource</param>
		public void ApplyNewResource(String fromPath)
		{
			String filename;
			// Only the ending "zip" is checked, without the dot. An archive is extracted into the
			// Dict folder. Any other file is copied there under its own name, overwriting a file
			// of the same name.
			if (fromPath.EndsWith("zip", StringComparison.OrdinalIgnoreCase))
			{
				// we need to uncompress the file
				ZipCompression.ExtractZipFile(fromPath, null, Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Dict"));
			}
			else
			{
				// this is a normal file
				String filenamePure = Path.GetFileName(fromPath);
				filename = Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Dict", filenamePure);
				// The Dict folder does not exist before the first dictionary arrives.
				Directory.CreateDirectory(Path.GetDirectoryName(filename));
				File.Copy(fromPath, filename, true);
			}
			// Clearing the cache makes the next search read the new files. No resource is passed
			// with the event.
			DictionaryInfo.NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceAdded, null);
		}
		#endregion
	}
}
