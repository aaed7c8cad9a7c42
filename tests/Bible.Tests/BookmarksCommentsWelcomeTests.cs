using System.Data.SqlServerCe;
using System.Reflection;
using Bible.Common;
using Bible.Common.Data;
using Bible.Common.XML;
using Component.Bookmarks.Data;
using Component.UserComments.Data;
using Component.WelcomeView.Data;
using Source.BibleData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Jobs of 015 Component.Bookmarks, through the calls its panel makes, on the database in the (temporary) user
/// settings folder.
/// </summary>
public class BookmarksTests
{
	/// <summary>
	/// The panel's load lists each group's bookmarks with this method; it reaches it through GetBookmarkGroups,
	/// whose group-image loading is a WPF call that does not run here.
	/// </summary>
	static List<Bookmark> BookmarksOf( BookmarkGroup group )
	{
		var listed = new BookmarkGroup { GroupId = group.GroupId };
		typeof( BookmarksManager ).GetMethod( "GetBookmarksForGroup", BindingFlags.NonPublic | BindingFlags.Static ).Invoke( null, new object[] { listed } );
		return listed.Children.Cast<Bookmark>().ToList();
	}

	static string StoredGroupName( Guid groupId )
	{
		var file = Path.Combine( CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", "Bookmarks.bkm" );
		using var connection = new SqlCeConnection( SqlCeDataManagerSupport.CreateConnectionString( file ) );
		var command = new SqlCeCommand( "SELECT Name FROM BookmarkGroup WHERE GroupId=@1", connection );
		command.Parameters.AddWithValue( "@1", groupId );
		connection.Open();
		using var reader = command.ExecuteReader();
		return reader.Read() ? reader.GetString( 0 ) : null;
	}

	[Fact]
	public void GroupIsCreatedRenamedAndRemovedWithItsBookmarks()
	{
		var group = new BookmarkGroup { Name = "Psalms" };
		group.CreateBookmarkGroup();
		Assert.Equal( "Psalms", StoredGroupName( group.GroupId ) );

		group.Name = "Songs";
		group.UpdateBookmarkGroup();
		Assert.Equal( "Songs", StoredGroupName( group.GroupId ) );

		group.CreateNewBookmark( new Bookmark { Name = "Psalm 23", Type = BookmarkType.BibleLocation, Location = "019023001-019023006" } );
		group.RemoveBookamrkGroup();

		Assert.Null( StoredGroupName( group.GroupId ) );
		Assert.Empty( BookmarksOf( group ) );
	}

	[Fact]
	public void BookmarkIsCreatedListedUpdatedAndRemoved()
	{
		var group = new BookmarkGroup { Name = "Gospels" };
		group.CreateBookmarkGroup();
		var verse = new Bookmark { Name = "John 3", Type = BookmarkType.BibleLocation, Location = "043003016" };
		var note = new Bookmark { Name = "Note", Type = BookmarkType.Text, Text = "" };
		foreach( var bookmark in new[] { verse, note } )
		{
			group.CreateNewBookmark( bookmark );
			group.Children.Add( bookmark );
		}

		var listed = BookmarksOf( group ).OrderBy( b => b.Name ).ToList();
		Assert.Equal( new[] { "John 3", "Note" }, listed.Select( b => b.Name ) );
		Assert.Equal( (BookmarkType.BibleLocation, "043003016"), (listed[0].Type, listed[0].Location) );
		Assert.Null( listed[1].Text );

		verse.Name = "For God so loved";
		verse.Text = "the world";
		verse.Update();
		listed = BookmarksOf( group );
		Assert.Equal( 2, listed.Count );
		Assert.Equal( "the world", listed.Single( b => b.BookmarkId == verse.BookmarkId ).Text );

		verse.RemoveBookamrk();
		Assert.Equal( new[] { note.BookmarkId }, BookmarksOf( group ).Select( b => b.BookmarkId ) );
		Assert.DoesNotContain( verse, group.Children );

		group.RemoveBookamrkGroup();
	}
}

/// <summary>Job of 032 Component.UserComments: a comment kept per location, under the keys its panel builds.</summary>
public class UserCommentsTests
{
	[Fact]
	public void CommentIsSavedReadBackReplacedAndDeletedWhenEmpty()
	{
		// The panel saves a verse's comment under its chapter and reads it back through the verse's first six digits.
		var saveKey = new VerseNumber( 43, 3 ).ToString();
		var readKey = new VerseNumber( 43, 3, 16 ).ToString().Substring( 0, 6 );

		UserCommentsManager.SaveUserComment( new UserComment { Location = saveKey, Type = CommentType.BibleComment, FormattedText = @"{\rtf1 first}", Text = "first" } );
		var read = UserCommentsManager.GetCommentFor( readKey );
		Assert.Equal( (@"{\rtf1 first}", "first", 1), (read.FormattedText, read.Text, read.Type.TypeValue) );

		UserCommentsManager.SaveUserComment( new UserComment { Location = saveKey, Type = CommentType.BibleComment, FormattedText = @"{\rtf1 second}", Text = "second" } );
		Assert.Equal( "second", UserCommentsManager.GetCommentFor( readKey ).Text );
		Assert.Single( UserCommentsManager.GetAllComments( CommentType.BibleComment ), c => c.Location == saveKey );

		UserCommentsManager.SaveUserComment( new UserComment { Location = saveKey, Type = CommentType.BibleComment, FormattedText = "", Text = "" } );
		Assert.Null( UserCommentsManager.GetCommentFor( readKey ) );
	}
}

/// <summary>Jobs of 033 Component.WelcomeView: the shipped welcome texts and the show-at-startup setting.</summary>
public class WelcomeViewTests
{
	[Fact]
	public void WelcomeTextsComeOldestFirstAndEachReadMarksItUsed()
	{
		var file = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "WelcomeBibleTexts.wt" );
		var seed = File.ReadAllBytes( file );
		try
		{
			// Each read stamps the row, so the reads walk every row once before the first comes back.
			var first = WelcomeTextManager.GetRandomWelcomeTextLocation();
			var seen = new List<string> { first.TextRange.ToString() };
			WelcomeText next;
			while( ( next = WelcomeTextManager.GetRandomWelcomeTextLocation() ).WelcomeTextId != first.WelcomeTextId )
			{
				Assert.DoesNotContain( next.TextRange.ToString(), seen );
				seen.Add( next.TextRange.ToString() );
			}

			Assert.Equal( new[] { "019023001-019023006", "020003005-020003006", "023040031", "040011028", "043003016", "045008028", "050004013" }, seen.OrderBy( s => s ) );
			// The first came back last, so the second is now the oldest.
			Assert.Equal( seen[1], WelcomeTextManager.GetRandomWelcomeTextLocation().TextRange.ToString() );
		}
		finally
		{
			File.WriteAllBytes( file, seed );
		}
	}

	[Fact]
	public void ShowAtStartupIsKeptInTheSettingsFolder()
	{
		// Where and how the proxy writes it at Closing and reads it back in its constructor.
		var file = Path.Combine( CommonFunctions.GetUserLocalSettingsFolder(), "WelcomeConfiguraiton.xml" );
		Serialization.XmlSerialize( new WelcomeConfiguration { ShowAtStartup = false }, file );

		Assert.False( Serialization.XmlDeserialize<WelcomeConfiguration>( file ).ShowAtStartup );
	}
}
