#region Imported Files

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Bible.Common;
using Bible.Common.Resource;
using Bible.Data.Common;
using Dictionary.Data.Resource;

#endregion

namespace Source.DictionaryData
{
	/// <summary>
	/// This class contaisn the dictionary information
	/// </summary>
	public class DictionaryInfo : IStudyResource
	{
		#region events

		/// <summary>
		/// Occurs when the available resources changed.
		/// </summary>
		public static event AvailableResourcesChangedEventHandler AvailableResourcesChanged;

		#endregion

		#region Static function

		/// <summary>
		/// This is the folder under the application root that holds the dictionary files.
		/// ResourceUpdateHandler writes to a literal "Dict", so the two must stay equal.
		/// </summary>
		internal const string GLOBALDICTIONARYSFOLDER = "Dict";

		/// <summary>
		/// Null until the first search. A change clears this collection instead of replacing it,
		/// and an empty collection forces a new search on the next FindAvailableDictionaries call.
		/// </summary>
		static Collection<DictionaryInfo> _availableDictionariesCache = null;

		#endregion

		#region construction and destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryInfo"/> class.
		/// </summary>
		public DictionaryInfo()
		{
			this.Type = "Dictionary";
			this.Version = new Version(1, 0, 0, 0);
			this.ExtendedProperties = new ExtendedPropertyCollection();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryInfo"/> class.
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		public DictionaryInfo(String sourcePath)
			: this()
		{
			this.SourcePath = sourcePath;
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the titel of the dictionary.
		/// </summary>
		/// <value>The titel.</value>
		public String Title
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the code. This is a short name used to identify the dictionary
		/// </summary>
		/// <value>The code.</value>
		public String Code
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the dictionary version.
		/// 1.0.0.0 is the default version
		/// </summary>
		/// <value>The version.</value>
		public Version Version
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the source path of the dictionary database.
		/// </summary>
		/// <value>The source path of the database.</value>
		public String SourcePath
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the language.
		/// </summary>
		/// <value>The language.</value>
		public String Language
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the copyright info.
		/// </summary>
		/// <value>The copyright.</value>
		public Object Copyright
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the extended properties.
		/// </summary>
		/// <value>The extended properties.</value>
		public ExtendedPropertyCollection ExtendedProperties
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds the resource type
		/// </summary>
		public String Type
		{
			get;
			set;
		}

		#endregion

		#region member functions

		#region ReadAllEntries

		/// <summary>
		/// Reads all entries from the source. If it is sorted the search operation will take longer
		/// </summary>
		/// <param name="sorted">if set to <c>true</c> [sorted].</param>
		/// <returns></returns>
		public Collection<String> ReadAllEntries(Boolean sorted = true)
		{
			return DictionaryManager.GetAllEntries(this.SourcePath, sorted);
		}
		#endregion

		#region ReadEntryExplanation

		/// <summary>
		/// Reads the entry explanation.
		/// </summary>
		/// <param name="entry">The entry.</param>
		/// <returns>The entry explanation</returns>
		public String ReadEntryExplanation(String entry)
		{
			return DictionaryManager.ReadEntryExplanation(this.SourcePath, entry);
		}

		#endregion

		#region (private) NotifyNumberOfAvailableResourcesChanged

		/// <summary>
		/// Notifies the resource change.
		/// </summary>
		/// <param name="changeType">Type of the change.</param>
		/// <param name="affecteeObject">The affectee object.</param>
		internal static void NotifyNumberOfAvailableResourcesChanged(ResourceChangeType changeType, IStudyResource affecteeObject)
		{
			// FindAvailableDictionaries returns this same instance, so clearing it also empties
			// any collection callers are still holding. Handlers may receive a null affected
			// resource.
			if (_availableDictionariesCache != null)
				_availableDictionariesCache.Clear();
			if (AvailableResourcesChanged != null)
				AvailableResourcesChanged(new ResourcesChangedEventArgs(changeType, affecteeObject));
		}
		#endregion

		#region SaveDictionaryInfo

		/// <summary>
		/// This method saves the dictionary information.
		/// </summary>
		public void SaveDictionaryInfo()
		{
			bool newDictionary = false;
			// A dictionary without a path is treated as new, and its file becomes Dict\<Code>.dict
			// under the application root. Code must be set first. For example, Code "ABC" gives
			// <root>\Dict\ABC.dict.
			if (String.IsNullOrEmpty(this.SourcePath))
			{
				// create a new instance
				this.SourcePath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER, this.Code + ".dict");
				newDictionary = true;
			}
			DictionaryManager.SaveDictionaryInfo(this);

			// Both cases clear the cache, so the next search reads every file again.
			NotifyNumberOfAvailableResourcesChanged((newDictionary == true ? ResourceChangeType.ResourceAdded : ResourceChangeType.ResourceChanged), this);
		}

		#endregion

		#region DeleteSourceFile

		/// <summary>
		/// Deletes the source file
		/// </summary>
		/// <param name="name">The name.</param>
		public static void DeleteSourceFile(String name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				if (_availableDictionariesCache == null)
					_availableDictionariesCache = new Collection<DictionaryInfo>();
				// A rooted path is deleted directly. The event fires even when the path was not in
				// the cache, and then passes a null resource.
				if (Path.IsPathRooted(name))
				{
					DictionaryInfo info = _availableDictionariesCache.FirstOrDefault(b => b.SourcePath.Equals(name, StringComparison.CurrentCultureIgnoreCase));
					// this is a rooted path, just delete it
					DictionaryManager.DeleteSourceFile(null, name);
					if (info != null)
					{
						_availableDictionariesCache.Remove(info);
					}
					NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, info);
				}
				else
				{
					// this is a dict filename only
					DictionaryInfo resource = _availableDictionariesCache.FirstOrDefault(
						b => Path.GetFileName(name).Equals(Path.GetFileName(b.SourcePath), StringComparison.CurrentCultureIgnoreCase));
					// A relative name is matched against the file names of the cached
					// dictionaries, ignoring case.
					if (resource != null)
					{
						DictionaryManager.DeleteSourceFile(null, resource.SourcePath);
						_availableDictionariesCache.Remove(resource);
						NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, resource);
					}
					else
					{
						// No cached dictionary matched, so the global folder and its subfolders
						// are searched for the name instead. The event then carries no resource.
						DictionaryManager.DeleteSourceFile(new Collection<String>() { Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER) }, name);
						NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, null);
					}
				}
			}
		}

		#endregion

		#region DeleteDictionaryEntry

		/// <summary>
		/// Deletes the dictionary entry.
		/// </summary>
		/// <param name="entry">The entry.</param>
		public void DeleteDictionaryEntry(String entry)
		{
			DictionaryManager.DeleteDictionaryEntry(this.SourcePath, entry);
		}

		#endregion

		#region AddDictionaryEntry

		/// <summary>
		/// Adds the dictionary entry.
		/// </summary>
		/// <param name="entry">The entry.</param>
		/// <param name="description">The description.</param>
		public void AddDictionaryEntry(String entry, String description)
		{
			DictionaryManager.AddDictionaryEntry(this.SourcePath, entry, description);
		}

		/// <summary>
		/// Adds the dictionary entries.
		/// </summary>
		/// <param name="dictionaryItems">The dictionary items.</param>
		public void AddDictionaryEntries(Collection<DictionaryItem> dictionaryItems)
		{
			DictionaryManager.AddDictionaryEntries(this.SourcePath, dictionaryItems);
		}

		#endregion

		#region UpdateDictionaryEntry

		/// <summary>
		/// Updates the dictionary entry.
		/// </summary>
		/// <param name="entry">The entry.</param>
		/// <param name="description">The description.</param>
		public void UpdateDictionaryEntry(String entry, String description)
		{
			DictionaryManager.UpdateDictionaryEntry(this.SourcePath, entry, description);
		}

		#endregion

		#region FindAvailableDictionaries

		/// <summary>
		/// Finds the available dictionaries.
		/// </summary>
		/// <returns>
		/// The available dictionaries
		/// </returns>
		public static Collection<DictionaryInfo> FindAvailableDictionaries()
		{
			// An empty cache counts as not loaded, so with no dictionaries installed every call
			// searches the folder again.
			if (_availableDictionariesCache == null || _availableDictionariesCache.Count == 0)
			{
				_availableDictionariesCache = DictionaryManager.FindAvailableDictionaries(new Collection<String> { Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER) });
			}
			return _availableDictionariesCache;
		}

		#endregion

		#endregion
	}

	#region DictionaryItem

	/// <summary>
	/// Holds one entry and its description for a bulk add. Both must be non-null when passed to
	/// AddDictionaryEntries.
	/// </summary>
	public class DictionaryItem
	{
		public String Entry
		{
			get;
			set;
		}

		public String Description
		{
			get;
			set;
		}

		public DictionaryItem()
			: base()
		{
		}
	}

	#endregion

}
