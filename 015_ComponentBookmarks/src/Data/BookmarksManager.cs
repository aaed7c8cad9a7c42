/*
 * Keeps bookmark groups and their bookmarks in a per-user SQL Server Compact database file,
 * creating the file and its two tables the first time any query needs it. Each database operation
 * builds its connection string through CreateLocalConnectionString, which ensures the file exists,
 * and then opens its own connection for that single call. Reads return the groups at one level of
 * the parent hierarchy, and each group is filled with its bookmarks by a second query per group.
 * Writes run inside a TransactionScope that is completed only after every statement of the call
 * has executed. Optional text fields and absent parent ids are written as NULL when empty.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Transactions;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Data.Common;
using Bible.Module.Common;
using System.Data.SqlServerCe;
using System.Data;
namespace Component.Bookmarks.Data
{
    public class BookmarksManager
    {
		/// <summary>
		/// File name of the database, placed in the Bookmarks subfolder of the user's local
		/// settings folder by both CreateLocalConnectionString and DoesDbExist.
		/// </summary>
		private const string BOOKMARKSFILENAME = "Bookmarks.bkm";

        static Collection<Bookmark> GetBookmarksForLocation(string location, int type)
        {
            return new Collection<Bookmark>();
        }

        /// <summary>
        /// Passing null selects the top-level groups, those whose ParentGroupId is NULL.
        /// </summary>
        public static ObservableCollection<BookmarkGroup> GetBookmarkGroups()
        {
            return GetBookmarkGroups(null);
        }
		/// <summary>
		/// Returns only the direct children of parentId, not deeper descendants; null and
		/// Guid.Empty both mean the root level. If anything throws, the groups read so far are
		/// returned instead of an exception, so a failed read can yield a partial or empty
		/// collection.
		/// </summary>
		public static ObservableCollection<BookmarkGroup> GetBookmarkGroups(Guid? parentId)
		{
			ObservableCollection<BookmarkGroup> groups = new ObservableCollection<BookmarkGroup>();
			string localConnString = CreateLocalConnectionString();
			try
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					SqlCeCommand cmd = new SqlCeCommand();
					cmd.Connection = conn;
					// Root groups need IS NULL, because a comparison with a NULL parameter matches
					// no rows.
					if (!parentId.HasValue || parentId.Value==Guid.Empty)
					{
						cmd.CommandText = "SELECT GroupId, ParentGroupId, Name, ImageLocation FROM BookmarkGroup WHERE ParentGroupId is null";
					}
					else
					{
						cmd.CommandText = "SELECT GroupId, ParentGroupId, Name, ImageLocation FROM BookmarkGroup WHERE ParentGroupId=@ParentGroupId";
						cmd.Parameters.AddWithValue("@ParentGroupId", parentId);
					}
					conn.Open();
					using (SqlCeDataReader dr = cmd.ExecuteReader())
					{
						while (dr.Read())
						{
							BookmarkGroup group = new BookmarkGroup();
							group.GroupId = dr.GetGuid(0);
							// For root rows column 1 is NULL and GetGuid would throw, so
							// ParentGroupId is read only when a real parent was requested.
							if (parentId.HasValue && parentId.Value != Guid.Empty)
							{
								group.ParentGroupId = dr.GetGuid(1);
							}
							group.Name = dr.GetString(2);
							// ImageLocation may be NULL in the table; the null is passed on as
							// null rather than read as a string.
							group.CreateBookmarkImage(dr.GetValue(3) == DBNull.Value ? null : dr.GetString(3), false);
							// Runs on a separate connection while this reader is still open,
							// adding one query per returned group.
							GetBookmarksForGroup(ref group);
							groups.Add(group);
						}
					}
					conn.Close();
				}
			}
			catch
			{
				return groups;
			}
			return groups;
		}

		/// <summary>
		/// Appends the group's bookmarks to group.Children and sets each bookmark's Parent back to
		/// the group. A failure is reported through MessengerInfoMessage rather than thrown, so the
		/// caller still receives the group, possibly with only part of its bookmarks.
		/// </summary>
		private static void GetBookmarksForGroup(ref BookmarkGroup group)
		{
			string localConnString = CreateLocalConnectionString();
			try
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					SqlCeCommand cmd = new SqlCeCommand();
					cmd.Connection = conn;
					cmd.CommandText = "SELECT BookmarkId, Type, Location, Text, Title FROM Bookmark WHERE BookmarkGroupId=@1";
					cmd.Parameters.AddWithValue("@1", group.GroupId);
					conn.Open();
					using (SqlCeDataReader dr = cmd.ExecuteReader())
					{
						while (dr.Read())
						{
							Bookmark book = new Bookmark();
							book.BookmarkId = dr.GetGuid(0);
							// Type is stored as the integer value of BookmarkType and cast back
							// here, so renumbering the enum changes the meaning of saved rows.
							book.Type = (BookmarkType)dr.GetInt32(1);
							book.Location = dr.GetValue(2) == DBNull.Value ? null : dr.GetString(2);
							book.Text = dr.GetValue(3) == DBNull.Value ? null : dr.GetString(3);
							// The Title column feeds the Name property; CreateOrUpdateBookmark
							// writes Name back into Title.
							book.Name = dr.GetValue(4) == DBNull.Value ? null : dr.GetString(4);
							book.Parent = group;
							group.Children.Add(book);
						}
					}
					conn.Close();
				}
			}
			catch
			{
				MessengerInfoMessage.SendMessage("Bookmark Reader", string.Format("Failed to read bookmark for group {0}", group.Name));
			}
		}

		/// <summary>
		/// Assigns a new GroupId to the caller's object when it is empty, so after the call the
		/// caller holds the id that was stored.
		/// </summary>
		public static void CreateBookmarkGroup(BookmarkGroup group)
		{
			if (group.GroupId == Guid.Empty)
				group.GroupId = Guid.NewGuid();
			string localConnString = CreateLocalConnectionString();
			using (TransactionScope scope = new TransactionScope())
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					string sqlInsert = "INSERT INTO BookmarkGroup (GroupId, ParentGroupId, Name, ImageLocation) VALUES ( @1, @2, @3, @4)";
					SqlCeCommand cmd = new SqlCeCommand(sqlInsert, conn);
					cmd.Parameters.AddWithValue("@1", group.GroupId);
					cmd.Parameters.AddWithValue("@3", group.Name);
					// An absent or empty parent is written as NULL, which makes the group a root
					// group that GetBookmarkGroups(null) returns.
					if (!group.ParentGroupId.HasValue || group.ParentGroupId == Guid.Empty)
						cmd.Parameters.AddWithValue("@2", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@2", group.ParentGroupId);
					if (string.IsNullOrEmpty(group.ImageLocation))
						cmd.Parameters.AddWithValue("@4", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@4", group.ImageLocation);
					
					conn.Open();
					cmd.ExecuteNonQuery();
					scope.Complete();
					conn.Close();
				}
			}
		}

        /// <summary>
        /// Overwrites Name, ImageLocation and ParentGroupId together, so clearing ParentGroupId
        /// moves the group to the root level.
        /// </summary>
        internal static void UpdateBookmarkGroup(BookmarkGroup bookmarkGroup)
        {
			if (bookmarkGroup == null)
				throw new ArgumentNullException("bookmarkGroup");
			if (bookmarkGroup.GroupId == Guid.Empty)
				throw new ArgumentException("BookmarkGroup.GroupId can not be null");

			string localConnString = CreateLocalConnectionString();
			using (TransactionScope scope = new TransactionScope())
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					string sqlInsert = "UPDATE BookmarkGroup SET Name = @1, ImageLocation = @2, ParentGroupId = @3 WHERE GroupId = @4";
					SqlCeCommand cmd = new SqlCeCommand(sqlInsert, conn);
					cmd.Parameters.AddWithValue("@1", bookmarkGroup.Name);
					cmd.Parameters.AddWithValue("@4", bookmarkGroup.GroupId);
					if (string.IsNullOrEmpty(bookmarkGroup.ImageLocation))
						cmd.Parameters.AddWithValue("@2", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@2", bookmarkGroup.ImageLocation);
					if (!bookmarkGroup.ParentGroupId.HasValue || bookmarkGroup.ParentGroupId == Guid.Empty)
						cmd.Parameters.AddWithValue("@3", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@3", bookmarkGroup.ParentGroupId);

					conn.Open();
					cmd.ExecuteNonQuery();
					scope.Complete();
					conn.Close();
				}
			}
        }

		/// <summary>
		/// Replaces the row by deleting any row with the same id and then inserting it again, so
		/// the same call serves for both new and existing bookmarks. bookmark.Parent must be set,
		/// because its GroupId is written as BookmarkGroupId.
		/// </summary>
		public static void CreateOrUpdateBookmark(Bookmark bookmark)
		{
			if (bookmark.BookmarkId == Guid.Empty)
				bookmark.BookmarkId = Guid.NewGuid();
			string localConnString = CreateLocalConnectionString();
			using (TransactionScope scope = new TransactionScope())
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					// Deleting an id that is not present affects no rows, which is the create
					// case.
					string sqlDelete = "DELETE Bookmark WHERE BookmarkId=@1";
					SqlCeCommand cmd = new SqlCeCommand(sqlDelete, conn);
					cmd.Parameters.AddWithValue("@1", bookmark.BookmarkId);
					conn.Open();
					cmd.ExecuteNonQuery();

					cmd.CommandText = "INSERT INTO Bookmark (BookmarkId, Type, Location, Text, Title, BookmarkGroupId) VALUES ( @1, @2, @3, @4, @5, @6)";
					// The delete's parameter is cleared so the insert can bind its own @1 through
					// @6 on the same command.
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@1", bookmark.BookmarkId);
					cmd.Parameters.AddWithValue("@2", (int)bookmark.Type);
					cmd.Parameters.AddWithValue("@6", bookmark.Parent.GroupId);

					// An empty string is stored as NULL and read back as null, so a Location of ""
					// becomes null after a reload.
					if (string.IsNullOrEmpty(bookmark.Location))
						cmd.Parameters.AddWithValue("@3", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@3", bookmark.Location);
					if (string.IsNullOrEmpty(bookmark.Text))
						cmd.Parameters.AddWithValue("@4", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@4", bookmark.Text);
					if (string.IsNullOrEmpty(bookmark.Name))
						cmd.Parameters.AddWithValue("@5", DBNull.Value);
					else
						cmd.Parameters.AddWithValue("@5", bookmark.Name);

					cmd.ExecuteNonQuery();
					scope.Complete();
					conn.Close();
				}
			}
		}

		/// <summary>
		/// An empty id is refused with ArgumentNullException before any connection is opened.
		/// </summary>
		internal static void RemoveBookmark(Guid bookmarkId)
		{
			if (bookmarkId == Guid.Empty)
				throw new ArgumentNullException("bookmarkId");
			string localConnString = CreateLocalConnectionString();
			using (TransactionScope scope = new TransactionScope())
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					string sqlDelete = "DELETE Bookmark WHERE BookmarkId=@1";
					SqlCeCommand cmd = new SqlCeCommand(sqlDelete, conn);
					cmd.Parameters.AddWithValue("@1", bookmarkId);
					conn.Open();
					cmd.ExecuteNonQuery();
					scope.Complete();
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Calls DoesDbExist first so that the file exists before any caller opens a connection to
		/// it.
		/// </summary>
		private static string CreateLocalConnectionString()
		{
			DoesDbExist();
            return SqlCeDataManagerSupport.CreateConnectionString(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", BOOKMARKSFILENAME));
		}


		private static string DoesDbExist()
		{
            string sourcePath = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", BOOKMARKSFILENAME);
			if (string.IsNullOrEmpty(sourcePath))
				throw new ArgumentNullException("sourcePath");
			if (!File.Exists(sourcePath))
			{
                // CreateDirectory also creates the missing Bookmarks folder above Images, which
                // the database file needs before CreateDatabase can write it.
                Directory.CreateDirectory(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", "Images"));
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
			}
			return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
		}

		/// <summary>
		/// Creates the empty database file, then adds both tables, their primary keys and unique
		/// constraints in one batch; any error from the batch is rethrown as SourceReadingException
		/// with the original as inner exception.
		/// </summary>
		private static void CreateNewDatabase(string connectionString)
		{
			SqlCeEngine engine = new SqlCeEngine(connectionString);
			engine.CreateDatabase();

			Collection<string> sqlStatements = new Collection<string>();
            sqlStatements.Add("CREATE TABLE [Bookmark] \r\n(\r\n  [BookmarkId] uniqueidentifier  NOT NULL  \r\n, [Type] int  NOT NULL  \r\n, [Location] nvarchar(4000) NULL  \r\n, [Text] ntext NULL  \r\n, [BookmarkGroupId] uniqueidentifier  NOT NULL  \r\n, [Title] nvarchar(100) NULL  \r\n);");
            sqlStatements.Add("CREATE TABLE [BookmarkGroup] \r\n(\r\n  [GroupId] uniqueidentifier  NOT NULL  \r\n, [ParentGroupId] uniqueidentifier  NULL  \r\n, [Name] nvarchar(100) NULL  \r\n, [ImageLocation] nvarchar(1000) NULL  \r\n);");
            sqlStatements.Add("ALTER TABLE [Bookmark] ADD CONSTRAINT [PK_Bookmark] PRIMARY KEY ([BookmarkId]);");
            sqlStatements.Add("ALTER TABLE [BookmarkGroup] ADD CONSTRAINT [PK__BookmarkGroup__0000000000000054] PRIMARY KEY ([GroupId]);");
            sqlStatements.Add("ALTER TABLE [Bookmark] ADD CONSTRAINT [UQ__Bookmark__0000000000000010] UNIQUE NONCLUSTERED ([BookmarkId]);");
            sqlStatements.Add("ALTER TABLE [BookmarkGroup] ADD CONSTRAINT [UQ__BookmarkGroup__0000000000000042] UNIQUE NONCLUSTERED ([GroupId]);");
			try
			{
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sqlStatements);
			}
			catch (Exception ex)
			{
				throw new SourceReadingException("Bookmarks source creation error", ex);
			}
		}

		/// <summary>
		/// Deletes in three steps: the bookmarks of the group, then the groups whose parent is this
		/// group, then the group itself. The step that removes child groups leaves the bookmarks of
		/// those child groups in the table.
		/// </summary>
		internal static void RemoveBookamrkGroup(Guid groupId)
		{
			if (groupId == Guid.Empty)
				throw new ArgumentException("groupId");
			string localConnString = CreateLocalConnectionString();
			using (TransactionScope scope = new TransactionScope())
			{
				using (SqlCeConnection conn = new SqlCeConnection(localConnString))
				{
					string sqlDelete = "DELETE Bookmark WHERE BookmarkGroupId=@1";
					SqlCeCommand cmd = new SqlCeCommand(sqlDelete, conn);
					cmd.Parameters.AddWithValue("@1", groupId);
					conn.Open();
					cmd.ExecuteNonQuery();

					// Reuses the @1 parameter, still bound to groupId, for both group deletes.
					cmd.CommandText = "DELETE BookmarkGroup WHERE ParentGroupId=@1";
					cmd.ExecuteNonQuery();
					cmd.CommandText = "DELETE BookmarkGroup WHERE GroupId=@1";
					cmd.ExecuteNonQuery();

					scope.Complete();
					conn.Close();
				}
			}
		}
    }
}
