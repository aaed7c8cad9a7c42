/*
 * Checks the commentary pipeline end to end: importing TSK and legacy files, editing a commentary
 * directly, and building a commentary from verses cited in a book. Each test writes .cm or .bk
 * files into Comm and Books under the application root. It reads them back through
 * FindAvailableCommentaries and GetCommentFor, then compares comment texts and location strings.
 * The constructor swaps "SelectedBibles" for one translation whose book names let references such
 * as "Jn" and "Heb" be read. Dispose restores that setting and removes the created files, and the
 * folders too if they are empty.
 */
using System.Collections.ObjectModel;
using Bible.Common;
using Bible.Common.Data;
using Component.CommentaryTools.Import;
using Source.BibleData;
using Source.BookData;
using Source.CommentaryData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// These tests write the program folder's Comm\ and Books\ and set "SelectedBibles", so they run
/// alone, after the parallel collections.
/// </summary>
[CollectionDefinition( "Commentaries", DisableParallelization = true )]
public class CommentariesCollection
{
}

/// <summary>Jobs of 039 Source.CommentaryData, 021 (imports, editor data) and 014 (commentary from books).</summary>
[Collection( "Commentaries" )]
public class CommentaryTests : IDisposable
{
	static readonly string CommFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Comm" );
	static readonly string BooksFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Books" );

	/// <summary>
	/// Field initializers run before the constructor body, so this captures the previous setting
	/// before the constructor replaces it.
	/// </summary>
	readonly object selectedBibles = SettingsBucket.DataBucket["SelectedBibles"];

	/// <summary>The typed references of the imports are read with the book names of the leading translation.</summary>
	public CommentaryTests()
	{
		// Book codes 1, 43 and 58 are the three-digit book parts of the locations checked below,
		// such as "043003016" for Jn 3:16.
		var bible = new BibleInfo { Title = "Names", Code = "TCMB", Language = "en" };
		bible.BibleBooks.Add( new BibleBook { Code = new VerseNumber( 1, null, null ), FullName = "Genesis", ShortName = "Gen" } );
		bible.BibleBooks.Add( new BibleBook { Code = new VerseNumber( 43, null, null ), FullName = "John", ShortName = "Jn" } );
		bible.BibleBooks.Add( new BibleBook { Code = new VerseNumber( 58, null, null ), FullName = "Hebrews", ShortName = "Heb" } );
		CommonFunctions.SetObjectIntoSettingsBucket( "SelectedBibles", new Collection<BibleInfo> { bible } );
	}

	public void Dispose()
	{
		// Restoring the earlier value, or removing the key if there was none, keeps the swap from
		// leaking into later tests.
		if( selectedBibles != null )
		{
			CommonFunctions.SetObjectIntoSettingsBucket( "SelectedBibles", selectedBibles );
		}
		else
		{
			SettingsBucket.DataBucket.Remove( "SelectedBibles" );
		}
		// These codes are the commentaries written by the tests in this class, including GBKCM
		// made by the book creator.
		foreach( var code in new[] { "TSK", "TCMLEG", "TCMEDIT", "GBKCM" } )
		{
			CommentaryInfo.DeleteSourceFile( Path.Combine( CommFolder, code + ".cm" ) );
		}
		BookInfo.DeleteSourceFile( Path.Combine( BooksFolder, "TCMBK.bk" ) );
		// Without the recursive flag the delete throws IOException on a non-empty folder, so
		// folders holding other files survive.
		try { Directory.Delete( CommFolder ); } catch( IOException ) { }
		try { Directory.Delete( BooksFolder ); } catch( IOException ) { }
	}

	/// <summary>
	/// The sample inputs are read from a Commentaries folder beside the test assembly.
	/// </summary>
	static string Sample( string name ) => Path.Combine( AppContext.BaseDirectory, "Commentaries", name );

	/// <summary>
	/// Single throws if no commentary, or more than one, has the code.
	/// </summary>
	static CommentaryInfo Find( string code ) => CommentaryInfo.FindAvailableCommentaries().Single( c => c.Code == code );

	static VerseNumber N( int book, int chapter, int verse ) => new VerseNumber( book, chapter, verse );

	/// <summary>Runs an import as the dialogs do, with both events subscribed; returns the finish.</summary>
	static ImportFinishedEventArgs Run( IImportProcessor processor, string path )
	{
		// This stays null if ImportFinished is not raised before ProcessFile returns, and the
		// tests' first access would then throw.
		ImportFinishedEventArgs finished = null;
		// The empty handler only gives ImportStep a subscriber, as the dialogs have.
		processor.ImportStep += ( s, e ) => { };
		processor.ImportFinished += ( s, e ) => finished = e;
		processor.ProcessFile( path, false );
		return finished;
	}

	[Fact]
	public void TskImportGivesTheCommentsOfAVerseWithAllTheirRanges()
	{
		var finished = Run( new TSKImportProcessor(), Sample( "sample.tsk" ) );

		Assert.False( finished.IsError, finished.Message );
		var tsk = Find( "TSK" );
		Assert.Equal( (Path.Combine( CommFolder, "TSK.cm" ), "Treasury of Scripture Knowledge", "en"), (tsk.SourcePath, tsk.Title, tsk.Language) );

		var comments = tsk.GetCommentFor( N( 1, 1, 2 ) );
		var word = Assert.Single( comments );
		Assert.Equal( "The Word at the creation.", word.CommentText );
		// A location is book, chapter and verse in three digits each; "-" joins a range and ";"
		// separates ranges. Here Gen 1:1-3 plus Jn 1:1 contains Gen 1:2.
		Assert.Equal( "001001001-001001003;043001001", word.Location.ToString() );
		// The same comment is found from its second range, with the whole location intact.
		Assert.Equal( "001001001-001001003;043001001", Assert.Single( tsk.GetCommentFor( N( 43, 1, 1 ) ) ).Location.ToString() );

		var first = tsk.GetCommentFor( N( 1, 1, 1 ) );
		Assert.Equal( 2, first.Count );
		// Genesis 1:1 has two comments, and references inside the text are kept as written.
		Assert.Contains( first, c => c.CommentText == "In the beginning.\r\nSee 043001001-043001003; 058011003." && c.Location.ToString() == "001001001" );
	}

	[Fact]
	public void UnparsableTskLocationFailsTheImport()
	{
		using var temp = new TempFolder();
		// "Xyz" is none of the selected translation's book names, so the location cannot be
		// parsed.
		File.WriteAllText( temp.File( "bad.tsk" ), "Xyz 1:1\tA comment on no known book.\n" );

		var finished = Run( new TSKImportProcessor(), temp.File( "bad.tsk" ) );

		Assert.True( finished.IsError );
		Assert.Contains( "Xyz 1:1", finished.Message );
	}

	[Fact]
	public void LegacyImportDecodesTheHeaderAndEachLineIntoComments()
	{
		var finished = Run( new LegacyImportProcessor(), Sample( "sample.cm" ) );

		Assert.False( finished.IsError, finished.Message );
		var legacy = Find( "TCMLEG" );
		Assert.Equal( (Path.Combine( CommFolder, "TCMLEG.cm" ), "Sample Commentary", "en"), (legacy.SourcePath, legacy.Title, legacy.Language) );

		// Matthew 5:7 falls inside the range 5:3-12.
		var beatitudes = Assert.Single( legacy.GetCommentFor( N( 40, 5, 7 ) ) );
		Assert.Equal( ("The Beatitudes.", "040005003-040005012"), (beatitudes.CommentText, beatitudes.Location.ToString()) );

		var salt = Assert.Single( legacy.GetCommentFor( N( 40, 5, 16 ) ) );
		Assert.Equal( ("Salt and light.", "040005013;040005016"), (salt.CommentText, salt.Location.ToString()) );
		// 5:13 and 5:16 are stored as separate single verses, so 5:14 between them has no comment.
		Assert.Empty( legacy.GetCommentFor( N( 40, 5, 14 ) ) );
	}

	[Fact]
	public void EditedCommentKeepsAllItsRangesAndDeletedCommentIsGone()
	{
		var commentary = new CommentaryInfo { Title = "Edited", Code = "TCMEDIT", Language = "en" };
		// Saving first makes the commentary findable under TCMEDIT before any comment is added.
		commentary.SaveCommentaryInfo();
		commentary.AddComment( new Comment { CommentText = "Two places.", Location = new VerseRangeCollection( "043003016;043003018" ) } );
		commentary.AddComment( new Comment { CommentText = "Another.", Location = new VerseRangeCollection( "043003016" ) } );

		// The editor saves each comment shown for the chosen verse.
		var shown = Find( "TCMEDIT" ).GetCommentFor( N( 43, 3, 18 ) );
		// Only "Two places." covers 3:18; "Another." is on 3:16 alone.
		var comment = Assert.Single( shown );
		comment.CommentTitle = "Love";
		comment.CommentText = "Changed.";
		commentary.UpdateComment( comment );

		// Reading back through 3:16 checks that the update kept the other range as well.
		var read = commentary.GetCommentFor( N( 43, 3, 16 ) ).Single( c => c.CommentId == comment.CommentId );
		Assert.Equal( ("Love", "Changed.", "043003016;043003018"), (read.CommentTitle, read.CommentText, read.Location.ToString()) );

		commentary.DeleteComment( comment.CommentId );
		Assert.Empty( commentary.GetCommentFor( N( 43, 3, 18 ) ) );
		Assert.Equal( "Another.", Assert.Single( commentary.GetCommentFor( N( 43, 3, 16 ) ) ).CommentText );
		// A comment with no Location is refused with ArgumentException.
		Assert.Throws<ArgumentException>( () => commentary.AddComment( new Comment { CommentText = "Nowhere." } ) );

		// The rows come by location, so another comment's row lies between the two of "Wide.".
		commentary.AddComment( new Comment { CommentText = "Wide.", Location = new VerseRangeCollection( "043004001-043004005;043004003" ) } );
		commentary.AddComment( new Comment { CommentText = "Inside.", Location = new VerseRangeCollection( "043004002-043004004" ) } );
		// Both of Wide's ranges contain 4:3, yet it is returned once and before Inside, whose
		// range starts later.
		Assert.Equal( new[] { "Wide.", "Inside." }, commentary.GetCommentFor( N( 43, 4, 3 ) ).Select( c => c.CommentText ) );

		// A range across a book or a chapter holds the verses on both sides of the break.
		commentary.AddComment( new Comment { CommentText = "Across.", Location = new VerseRangeCollection( "042024053-043001002;043005047-043006002" ) } );
		// 042024053-043001002 crosses from book 42 into John, so John 1:1 lies in it.
		Assert.Equal( "Across.", Assert.Single( commentary.GetCommentFor( N( 43, 1, 1 ) ) ).CommentText );
		// A verse number with a null verse asks for the chapter, and the cross-book range covers
		// John 1.
		Assert.Equal( "Across.", Assert.Single( commentary.GetCommentFor( new VerseNumber( 43, 1, null ) ) ).CommentText );
		// 043005047-043006002 crosses a chapter break, so 6:1 lies in it.
		Assert.Equal( "Across.", Assert.Single( commentary.GetCommentFor( N( 43, 6, 1 ) ) ).CommentText );
	}

	[Fact]
	public void CommentaryFromBooksLinksEachCitedVerseToItsParagraph()
	{
		var book = new BookInfo { Code = "TCMBK", Title = "Cited", Language = "en" };
		book.SaveBookInfo();
		var chapter = new BookChapter { Title = "Love" };
		book.Chapters.Add( chapter );
		chapter.TextItems.Add( new ChapterText { Text = "No reference here.", Type = BookTextType.ParagraphText } );
		chapter.TextItems.Add( new ChapterText { Text = "God so loved the world (Jn 3:16).", Type = BookTextType.ParagraphText } );
		chapter.TextItems.Add( new ChapterText { Text = "See Jn 3:17; 4 and compare: Heb 11:3.", Type = BookTextType.ParagraphText } );
		// The book info is saved before the chapter so the chapter's text belongs to a stored
		// book.
		chapter.SaveChapterInformation();
		// The creator raises its own ImportFinishedEventArgs type, which differs from the import
		// processors' type.
		Component.BookCommentary.Creator.DockPanel.ImportFinishedEventArgs finished = null;
		var creator = new Component.BookCommentary.Creator.DockPanel.BookCommentaryCreator();
		creator.ImportFinished += ( s, e ) => finished = e;

		creator.ProcessFile( new Collection<BookInfo> { BookInfo.FindAvailableBooks().Single( b => b.Code == "TCMBK" ) }, "Book comments", "en" );

		Assert.False( finished.IsError, finished.Message );
		var commentary = Find( "GBKCM" );
		Assert.Equal( "Book comments", commentary.Title );
		var comment = Assert.Single( commentary.GetCommentFor( N( 43, 3, 16 ) ) );
		// The comment text links back to the book as code, chapter index and text index; 0 and 1
		// are the only chapter and its second paragraph.
		Assert.Equal( ("TCMBK|0|1", "043003016"), (comment.CommentText, comment.Location.ToString()) );
		var link = new BookLocation( comment.CommentText );
		Assert.True( link.IsValid() );
		Assert.Equal( "Cited; Love", link.GetReadableLocation() );
		// References after a word (with its "; 4" continuation) and after a colon.
		foreach( var (verse, location) in new[] { (N( 43, 3, 17 ), "043003017"), (N( 43, 4, 1 ), "043004"), (N( 58, 11, 3 ), "058011003") } )
		{
			var found = Assert.Single( commentary.GetCommentFor( verse ) );
			// The "; 4" after Jn 3:17 is read as John chapter 4, stored as the chapter-only
			// location "043004" and found through 4:1.
			Assert.Equal( ("TCMBK|0|2", location), (found.CommentText, found.Location.ToString()) );
		}
	}
}
