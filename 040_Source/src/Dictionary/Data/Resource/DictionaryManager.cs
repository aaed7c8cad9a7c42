#region Imported Files
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Source.DictionaryData;
#endregion
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Transactions;
using Bible.Common.Data;
using Bible.Data.Common;

namespace Dictionary.Data.Resource
{
	/// <summary>
	/// This class handles all the access to the database file.
	/// </summary>
	public static class DictionaryManager
	{
		#region FindAvailableDictionaries

		/// <summary>
		/// This method finds all the available dictionaries from the specified search paths
		/// </summary>
		/// <param name="searchPaths">A collection containing the search paths</param>
		/// <returns>The available dictionaries from the specified search paths</returns>
		internal static Collection<DictionaryInfo> FindAvailableDictionaries(Collection<String> searchPaths)
		{
			// A null collection and search paths that do not exist both give an empty result, not
			// an error.
			Collection<DictionaryInfo> dictionaries = new Collection<DictionaryInfo>();
			if (searchPaths != null)
			{
				foreach (String path in searchPaths)
				{
					DirectoryInfo dictionaryDirectoryInfo = new DirectoryInfo(path);
					if (dictionaryDirectoryInfo.Exists)
					{
						// Subfolders are searched too, so a .dict file nested anywhere under a
						// search path is found.
						FileInfo[] fileInfoCol = dictionaryDirectoryInfo.GetFiles("*.dict", SearchOption.AllDirectories);
						// The files are read in parallel. Each read may upgrade or delete its
						// file, so these effects run at the same time across files. Without
						// AsOrdered, results from one folder come back in no fixed order.
						var dictionariesInFolder = fileInfoCol.AsParallel().Select(x => ReadDictionaryInfo(x.FullName));
						foreach (DictionaryInfo dictionatyInfo in dictionariesInFolder)
						{
							// A null result means the file had no ResourceInfo row or was deleted
							// as unreadable.
							if (dictionatyInfo != null)
							{
								dictionaries.Add(dictionatyInfo);
							}
						}
					}
				}
			}
			return dictionaries;
		}

		/// <summary>
		/// Reads only the dictionary info from the specified file path.
		/// </summary>
		/// <param name="filePath">The source path.</param>
		/// <param name="upgradeIfOld">if set to <c>true</c> the datbase will be upgraded.</param>
		/// <returns>The read dictionary info</returns>
		private static DictionaryInfo ReadDictionaryInfo(String filePath, Boolean upgradeIfOld = true)
		{
			// Only the first ResourceInfo row is read. Null is returned when there is no row, or
			// when the file could not be opened as a database and was deleted.
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(filePath);
			DictionaryInfo dictionaryInfo = null;
			String selectSQL = "SELECT Title, Code, Copyright, Language, Version, ExProperties FROM ResourceInfo";
			try
			{
				using (SqlCeConnection cn = new SqlCeConnection(connectionString))
				{
					SqlCeCommand cmdSubCount = new SqlCeCommand(selectSQL, cn);
					cn.Open();
					using (SqlCeDataReader rdr = cmdSubCount.ExecuteReader())
					{
						if (rdr.Read())
						{
							dictionaryInfo = new DictionaryInfo(filePath);
							dictionaryInfo.Title = rdr.GetString("Title");
							dictionaryInfo.Code = rdr.GetString("Code");
							dictionaryInfo.Copyright = rdr.GetString("Copyright");
							dictionaryInfo.Language = rdr.GetString("Language");
							dictionaryInfo.Version = rdr.GetVersion("Version");
							dictionaryInfo.ExtendedProperties.ParsePropertyString(rdr.GetString("ExProperties"));
							// Callers always get a string for Language, never null, for a
							// dictionary that was read.
							if (dictionaryInfo.Language == null)
							{
								dictionaryInfo.Language = String.Empty;
							}
						}
					}
					cn.Close();
				}
			}
			catch (SqlCeInvalidDatabaseFormatException)
			{
				// An old-format file gets one upgrade attempt. The retry passes false, so a file
				// that still fails after upgrading is deleted instead of being upgraded again and
				// again.
				if (upgradeIfOld == true)
				{
					// we can upgrade the database
					SqlCeDataManagerSupport.UpgradeDatabase(filePath);
					return ReadDictionaryInfo(filePath, false);
				}
				else
				{
					// Reached only on the retry, when the upgraded file still has an invalid
					// format. The file is removed from disk and skipped.
					File.Delete(filePath);
					return null;
				}
			}
			catch (SqlCeException ex)
			{
				if (ex.ErrorCode == -2147467259)
				{
					// this might be because the file is not a SQL CE database but something else
					// delete the file and ignore the error.
					File.Delete(filePath);
					return null;
				}
				else
				{
					// Any other SQL CE error is wrapped and propagates. Inside the parallel search
					// this stops the whole FindAvailableDictionaries call.
					throw new SourceReadingException("Could not read dictionary info source.", ex);
				}
			}
			return dictionaryInfo;
		}

		#endregion

		#region SaveDictionaryInfo

		/// <summary>
		/// Saves the given dictionary info to the database.
		/// </summary>
		/// <param name="dictionaryInformation">The new dictionary information.</param>
		/// <returns>Info about the saved dictionary</returns>
		internal static DictionaryInfo SaveDictionaryInfo(DictionaryInfo dictionaryInformation)
		{
			if (dictionaryInformation == null)
			{
				throw new ArgumentNullException("dictionaryInformation");
			}
			// A missing file is created with both tables first, so a new dictionary can be saved
			// with this call alone.
			DoesDbExist(dictionaryInformation.SourcePath);
			// The delete and the insert commit together. If the insert fails, for example because
			// Title is null and the schema forbids that, the previous info row is kept.
			using (TransactionScope transaction = new TransactionScope())
			{
				String connectionString = SqlCeDataManagerSupport.CreateConnectionString(dictionaryInformation.SourcePath);
				using (SqlCeConnection cn = new SqlCeConnection(connectionString))
				{
					// Replacing the row instead of updating it keeps exactly one ResourceInfo row
					// per file.
					String deleteSQL = "DELETE ResourceInfo";
					SqlCeCommand cmdDel = new SqlCeCommand(deleteSQL, cn);
					cn.Open();
					cmdDel.ExecuteNonQuery();

					// do the insert
					cmdDel.CommandText = "INSERT INTO ResourceInfo (Title,Code, Copyright, Language, Version, ExProperties) VALUES ( @Title, @Code, @Copyright, @Language, @Version, @ExProperties)";
					cmdDel.Parameters.Clear();

					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@Title", dictionaryInformation.Title);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@Code", dictionaryInformation.Code);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@Copyright", dictionaryInformation.Copyright);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@Language", dictionaryInformation.Language);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@Version", dictionaryInformation.Version);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@ExProperties", dictionaryInformation.ExtendedProperties);
					cmdDel.ExecuteNonQuery();

					// Complete must run before the scope is disposed; otherwise the delete is
					// rolled back together with the insert.
					transaction.Complete();
					cn.Close();
				}

				return dictionaryInformation;
			}
		}

		#endregion

		#region DeleteDictionaryEntry

		/// <summary>
		/// This will delete the dictionary entry
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="entry">The entry.</param>
		internal static void DeleteDictionaryEntry(String sourcePath, String entry)
		{
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
			String removeEntrySql = "DELETE DictionaryEntry WHERE Entry=@1";
			Collection<SqlCeParameter> parameters = new Collection<SqlCeParameter>();
			// The parameter size comes from entry.Length, so a null entry throws before the
			// database is opened. Deleting an entry that does not exist changes no rows.
			parameters.Add(new SqlCeParameter("@1", SqlDbType.NVarChar, entry.Length) { Value = entry });
			SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, removeEntrySql, parameters);
		}

		#endregion

		#region AddDictionaryEntry

		/// <summary>
		/// This will add the specified dictionary entry and description
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="entry">The entry.</param>
		/// <param name="description">The description.</param>
		internal static void AddDictionaryEntry(String sourcePath, String entry, String description)
		{
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
			// Entry is the primary key, so adding an entry that already exists violates the key
			// instead of replacing it. Use UpdateDictionaryEntry to replace.
			String removeEntrySql = "INSERT INTO DictionaryEntry (Entry,Description) VALUES ( @1, @2)";
			Collection<SqlCeParameter> parameters = new Collection<SqlCeParameter>();
			// Neither entry nor description may be null, because their lengths size the
			// parameters.
			parameters.Add(new SqlCeParameter("@1", SqlDbType.NText, entry.Length) { Value = entry });
			parameters.Add(new SqlCeParameter("@2", SqlDbType.NText, description.Length) { Value = description });
			SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, removeEntrySql, parameters);
		}

		/// <summary>
		/// This will add the specified dictionary entry and description
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="dictionaryItems">A collection containing the dictionary items << entry - description >></param>
		internal static void AddDictionaryEntries(String sourcePath, Collection<DictionaryItem> dictionaryItems)
		{
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
			// One parameter set is built per item, all for the same INSERT. A duplicate Entry,
			// within the items or against rows already stored, violates the primary key. An empty
			// collection gives no parameter sets.
			Collection<Collection<SqlCeParameter>> parameters = new Collection<Collection<SqlCeParameter>>();
			// add all the entries
			String removeEntrySql = "INSERT INTO DictionaryEntry (Entry,Description) VALUES ( @1, @2)";
			foreach (DictionaryItem dictItem in dictionaryItems)
			{
				Collection<SqlCeParameter> innerParam = new Collection<SqlCeParameter>();
				innerParam.Add(new SqlCeParameter("@1", SqlDbType.NText, dictItem.Entry.Length) { Value = dictItem.Entry });
				innerParam.Add(new SqlCeParameter("@2", SqlDbType.NText, dictItem.Description.Length) { Value = dictItem.Description });
				parameters.Add(innerParam);
			}
			SqlCeDataManagerSupport.RunNonQuerySQLs(connectionString, removeEntrySql, parameters);
		}
		#endregion

		#region UpdateDictionaryEntry

		/// <summary>
		/// This will update the dictionary entry and description
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="entryName">The entry name.</param>
		/// <param name="description">The description.</param>
		internal static void UpdateDictionaryEntry(String sourcePath, String entryName, String description)
		{
			// Both values must be non-empty, so an empty description cannot be stored through this
			// method.
			if (String.IsNullOrEmpty(entryName))
			{
				throw new ArgumentNullException("entry");
			}
			if (String.IsNullOrEmpty(description))
			{
				throw new ArgumentNullException("description");
			}
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
			// The delete and the insert run in one transaction, so a failed insert never leaves
			// the entry missing. An entry that did not exist before is simply added.
			using (TransactionScope transaction = new TransactionScope())
			{
				using (SqlCeConnection cn = new SqlCeConnection(connectionString))
				{
					// delete the entry
					String deleteEntrySQL = "DELETE DictionaryEntry WHERE Entry=@1";
					SqlCeCommand cmdDel = new SqlCeCommand(deleteEntrySQL, cn);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@1", entryName);
					cn.Open();
					cmdDel.ExecuteNonQuery();

					// insert the entry with its new description
					cmdDel.CommandText = "INSERT INTO DictionaryEntry (Entry, Description) VALUES ( @1, @2)";
					cmdDel.Parameters.Clear();
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@1", entryName);
					SqlCeDataManagerSupport.AddSqlParameter(cmdDel, "@2", description);
					cmdDel.ExecuteNonQuery();

					transaction.Complete();
					cn.Close();
				}
			}
		}

		#endregion

		#region GetAllEntries

		/// <summary>
		/// Gets all the entries available in the dictionary source file.
		/// </summary>
		/// <param name="sourcePath">The source path of the dictionary.</param>
		/// <param name="sorted">Indicates whether the entries should be sorted. If set to true the call will be slower.</param>
		/// <returns></returns>
		internal static Collection<String> GetAllEntries(String sourcePath, Boolean sorted)
		{
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
			Collection<String> entries = new Collection<String>();
			String selectSQL = "SELECT Entry FROM DictionaryEntry";
			// Without sorting, rows come back in whatever order the database yields.
			if (sorted == true)
			{
				selectSQL += " ORDER BY Entry ASC";
			}
			try
			{
				using (SqlCeConnection cn = new SqlCeConnection(connectionString))
				{
					SqlCeCommand cmdSelect = new SqlCeCommand(selectSQL, cn);
					cn.Open();
					using (SqlCeDataReader rdr = cmdSelect.ExecuteReader())
					{
						while (rdr.Read())
						{
							entries.Add(rdr.GetString(rdr.GetOrdinal("Entry")));
						}
					}
					cn.Close();
				}
			}
			catch (SqlCeException ex)
			{
				// SQL CE errors are wrapped with the localized message from the resources.
				throw new SourceReadingException(Source.DictionaryData.Properties.Resources.CouldNotReadDictionaryEntriesError, ex);
			}
			return entries;
		}
		#endregion

		#region ReadEntryExplanation

		/// <summary>
		/// Reads the entry explanation.
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="entry">The entry.</param>
		/// <returns></returns>
		internal static String ReadEntryExplanation(String sourcePath, String entry)
		{
			// Null is returned both when the entry does not exist and when any error occurs, so
			// callers cannot tell the two cases apart.
			String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
			String selectSQL = "SELECT Description FROM DictionaryEntry WHERE Entry=@Entry";
			try
			{
				using (SqlCeConnection cn = new SqlCeConnection(connectionString))
				{
					SqlCeCommand cmdSelect = new SqlCeCommand(selectSQL, cn);
					SqlCeDataManagerSupport.AddSqlParameter(cmdSelect, "@Entry", entry);
					cn.Open();
					using (SqlCeDataReader rdr = cmdSelect.ExecuteReader())
					{
						if (rdr.Read())
						{
							// Column 0 is Description, the only column selected. Returning from
							// inside the using blocks still disposes the reader and the
							// connection.
							return rdr.GetString(0);
						}
					}
					cn.Close();
				}
			}
			catch
			{
				return null;
			}
			return null;
		}
		#endregion

		#region DoesDbExist

		/// <summary>
		/// This will check if the database exists
		/// if it does not the database will be created
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <returns>The connection string used to create/connect to the DB</returns>
		private static String DoesDbExist(String sourcePath)
		{
			if (String.IsNullOrEmpty(sourcePath))
			{
				throw new ArgumentNullException("sourcePath");
			}
			if (File.Exists(sourcePath) == false)
			{
				// The folder must exist before the engine can create the database file in it.
				Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
				CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
			}
			return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
		}


		/// <summary>
		/// This will create the dictionary database
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		private static void CreateNewDatabase(String connectionString)
		{
			SqlCeEngine engine = new SqlCeEngine(connectionString);
			engine.CreateDatabase();
			Collection<String> createSQLs = new Collection<String>();
			// ResType defaults to 'Dictionary', the same value the DictionaryInfo constructor
			// gives Type.
			createSQLs.Add(@"CREATE TABLE [ResourceInfo] 
(
  [Title] nvarchar(255) NOT NULL  
, [Code] nvarchar(100) NULL   
, [Description] nvarchar(4000) NULL
 
, [Copyright] nvarchar(4000) NULL  
, [Language] nvarchar(20) NULL
, [Version] nvarchar(24) NULL  
, [ExProperties] nvarchar(4000) NULL    
, [ResType] nvarchar(100) NOT NULL DEFAULT 'Dictionary'
);");
			createSQLs.Add(@"CREATE TABLE [DictionaryEntry] 
(
  [Entry] nvarchar(255) NOT NULL  
, [Description] ntext NULL  
);");
			createSQLs.Add("ALTER TABLE [ResourceInfo] ADD CONSTRAINT [PK__ResourceInfo__Title] PRIMARY KEY ([Title]);");
			createSQLs.Add("ALTER TABLE [ResourceInfo] ADD CONSTRAINT [UQ__ResourceInfo__Title] UNIQUE NONCLUSTERED ([Title]);");
			createSQLs.Add("ALTER TABLE [ResourceInfo] ADD CONSTRAINT [UQ__Dictionary__Code] UNIQUE NONCLUSTERED ([Code]);");

			// Each entry text can appear at most once per dictionary. This is why the update
			// method deletes before it inserts.
			createSQLs.Add("ALTER TABLE [DictionaryEntry] ADD CONSTRAINT [PK__DictionaryEntry__Entry] PRIMARY KEY ([Entry]);");
			createSQLs.Add("ALTER TABLE [DictionaryEntry] ADD CONSTRAINT [UQ__DictionaryEntry__Entry] UNIQUE NONCLUSTERED ([Entry]);");
			try
			{
				// If a statement fails, the database file that was just created stays on disk.
				SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, createSQLs);
			}
			catch (Exception ex)
			{
				throw new SourceReadingException("Dictionary source creation error", ex);
			}
		}
		#endregion

		#region DeleteSourceFile

		/// <summary>
		/// This will delete the source file.
		/// </summary>
		/// <param name="searchPaths">The search paths.</param>
		/// <param name="name">The name.</param>
		internal static void DeleteSourceFile(Collection<String> searchPaths, String name)
		{

			// With no search paths and a rooted name, that exact file is deleted. Errors are
			// ignored, so a locked or missing file is left silently. With no search paths and a
			// relative name, nothing happens.
			if (searchPaths == null && Path.IsPathRooted(name))
			{
				// it is a fileName
				try
				{
					File.Delete(name);
				}
				catch
				{
					// ignore any error
				}
			}
			else
			{
				if (searchPaths != null)
				{
					foreach (String path in searchPaths)
					{
						DirectoryInfo dictionaryDirectoryInfo = new DirectoryInfo(path);
						if (dictionaryDirectoryInfo.Exists)
						{
							// Every match in every subfolder of every search path is deleted, not
							// just the first one.
							FileInfo[] fileInfoCol = dictionaryDirectoryInfo.GetFiles(String.Format("{0}.dict", name), SearchOption.AllDirectories);
							foreach (FileInfo file in fileInfoCol)
							{
								// Only files whose name is exactly name plus ".dict", ignoring
								// case, are deleted.
								if (Path.GetFileName(file.FullName).Equals(String.Format("{0}.dict", name), StringComparison.OrdinalIgnoreCase))
								{
									try
									{
										File.Delete(file.FullName);
									}
									catch
									{
										// ignore any error
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
