/*
 * Tests BibleInfo's stored-Bible jobs end to end. A class fixture saves one Bible once for the
 * test class: its details, then eleven verses in four books. Each test finds that Bible again
 * through FindAvailableBibles, then reads, searches, parses, edits or formats against it. Tests
 * that change shared state (the Bibles folder, the SelectedBibles and ChapterVerseSeparator
 * entries in SettingsBucket, BookNames.sdf) keep the old value and put it back in a finally block.
 * The only fixture verse that gets rewritten and deleted, 1 Corinthians 13:5, is asserted on by no
 * other test.
 */
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.IO.Compression;
using Bible.Common;
using Bible.Common.Data;
using Bible.Common.Resource;
using Source.BibleBookNamesData;
using Source.BibleData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Tests that use the program folder's Bibles/, the "SelectedBibles" and "ChapterVerseSeparator"
/// settings or BookNames.sdf in the current directory join this collection, so they don't run
/// side by side.
/// </summary>
[CollectionDefinition( "Bible data" )]
public class BibleDataCollection
{
}

/// <summary>A Bible saved as the imports do it: details, then verses, into the program's Bibles folder.</summary>
public sealed class SavedBibleFixture : IDisposable
{
	/// <summary>
	/// The Bible is stored as T037.btx in the Bibles folder, so this code must not be used by
	/// another test in the collection.
	/// </summary>
	public const string Code = "T037";

	public SavedBibleFixture()
	{
		BiblesFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Bibles" );
		// Records whether the folder was absent, so that Dispose removes only a folder the fixture
		// made.
		createdFolder = !Directory.Exists( BiblesFolder );
		if( !createdFolder )
		{
			// A T037.btx left by an interrupted run is deleted, because saving details under an
			// existing code throws IOException, as the first test shows.
			File.Delete( Path.Combine( BiblesFolder, Code + ".btx" ) );
		}

		// No path is given, so saving puts the file in the Bibles folder as Code + ".btx"; the
		// first test checks that path.
		Bible = new BibleInfo { Title = "Test Bible", Code = Code, Language = "en", OldTestamentName = "Old", NewTestamentName = "New" };
		Bible.BibleBooks.Add( Book( 1, "Genesis", "Gen" ) );
		Bible.BibleBooks.Add( Book( 2, "Exodus", "Exod" ) );
		Bible.BibleBooks.Add( Book( 3, "John", "Jn" ) );
		Bible.BibleBooks.Add( Book( 4, "1 Corinthians", "1 Cor" ) );
		Bible.BibleBookGroups.Add( new BibleBookGroup( "Old", BibleBookGroup.OldTestamentGroupTypeName ) );
		// Details are saved before verses are added, in the same order the imports use.
		Bible.SaveBibleInformation();

		// Genesis 50:26 makes Genesis report 50 chapters and lets a range cross into Exodus.
		// "godly" serves the wildcard search. Two verses carry titles for the title and part-type
		// tests.
		Bible.AddBibleVerses( new Collection<VerseText>
		{
			Verse( 1, 1, 1, "In the beginning God created the heaven and the earth.", "The Creation" ),
			Verse( 1, 1, 2, "And the earth was without form." ),
			Verse( 1, 1, 3, "And God said, Let there be light." ),
			Verse( 1, 2, 1, "Thus the heavens were finished." ),
			Verse( 1, 50, 26, "So Joseph died." ),
			Verse( 2, 1, 1, "Now these are the names.", "Names" ),
			Verse( 2, 1, 2, "Reuben, Simeon, Levi, godly men." ),
			Verse( 2, 2, 1, "And there went a man." ),
			Verse( 3, 3, 16, "For God so loved the world," ),
			Verse( 4, 13, 4, "Charity suffereth long." ),
			Verse( 4, 13, 5, "Doth not behave itself unseemly." ),
		} );
	}

	public string BiblesFolder { get; }

	public BibleInfo Bible { get; }

	readonly bool createdFolder;

	/// <summary>
	/// The code is a VerseNumber holding only a book number; every book is given the Old Testament
	/// group type.
	/// </summary>
	static BibleBook Book( int code, string fullName, string shortName ) =>
		new BibleBook { Code = new VerseNumber( code, null, null ), FullName = fullName, ShortName = shortName, GroupTypeName = BibleBookGroup.OldTestamentGroupTypeName };

	/// <summary>
	/// A title, when given, goes in before the text part, so a titled verse reads as [MidTextTitle,
	/// Text].
	/// </summary>
	static VerseText Verse( int book, int chapter, int verse, string text, string title = null )
	{
		var verseText = new VerseText { Location = new VerseNumber( book, chapter, verse ) };
		if( title != null )
		{
			verseText.TextParts.Add( new TextPart( title, TextPartType.MidTextTitle ) );
		}
		verseText.TextParts.Add( new TextPart( text, TextPartType.Text ) );
		return verseText;
	}

	public void Dispose()
	{
		// Removes the saved file, then the folder only if this fixture created it and nothing else
		// is left in it.
		BibleInfo.DeleteSourceFile( Bible.SourcePath );
		if( createdFolder && Directory.Exists( BiblesFolder ) && !Directory.EnumerateFileSystemEntries( BiblesFolder ).Any() )
		{
			Directory.Delete( BiblesFolder );
		}
	}
}

/// <summary>Jobs of 037 Source.BibleData (and 036's alternative book names) through BibleInfo.</summary>
[Collection( "Bible data" )]
public class BibleDataTests : IClassFixture<SavedBibleFixture>
{
	readonly SavedBibleFixture fixture;

	public BibleDataTests( SavedBibleFixture fixture )
	{
		this.fixture = fixture;
	}

	/// <summary>
	/// Single throws when the code is found zero times or more than once, so a leftover or missing
	/// file fails the test here.
	/// </summary>
	BibleInfo FindSaved() => BibleInfo.FindAvailableBibles().Single( b => b.Code == SavedBibleFixture.Code );

	/// <summary>
	/// A null verse makes a chapter reference, such as N(1, 1) for Genesis 1.
	/// </summary>
	static VerseNumber N( int book, int? chapter, int? verse = null ) => new VerseNumber( book, chapter, verse );

	/// <summary>
	/// Locations are the nine-digit book/chapter/verse form: N(1, 1, 2) gives "001001002".
	/// </summary>
	static string[] Locations( IEnumerable<VerseText> verses ) => verses.Select( v => v.Location.ToString() ).ToArray();

	[Fact]
	public void SavedBibleIsFoundAgainWithItsDetailsAndBooks()
	{
		var bible = FindSaved();

		// Repeated lookups return the same cached instance, not a fresh read.
		Assert.Same( bible, FindSaved() );
		Assert.Equal( Path.Combine( fixture.BiblesFolder, "T037.btx" ), bible.SourcePath );
		Assert.Equal( "Test Bible", bible.Title );
		Assert.Equal( "Old", bible.OldTestamentName );
		Assert.Equal( "New", bible.NewTestamentName );
		Assert.Equal( new[] { "Genesis", "Exodus", "John", "1 Corinthians" }, bible.BibleBooks.Select( b => b.FullName ) );
		Assert.Equal( 50, bible.BibleBooks[0].ChapterCount );
		Assert.Equal( "$OTG", bible.BibleBookGroups.Single().TypeName );
		// A second BibleInfo with the same code cannot overwrite the existing file.
		Assert.Throws<IOException>( () => new BibleInfo { Code = SavedBibleFixture.Code }.SaveBibleInformation() );
	}

	[Fact]
	public void ChapterVerseAndRangesAreReadInOrder()
	{
		var bible = FindSaved();

		var chapter = bible.ReadChapterText( N( 1, 1 ) );
		Assert.Equal( new[] { "001001001", "001001002", "001001003" }, Locations( chapter ) );
		Assert.Equal( new[] { TextPartType.MidTextTitle, TextPartType.Text }, chapter[0].TextParts.Select( p => p.TextType ) );
		Assert.Equal( "And God said, Let there be light.", bible.ReadBibleText( N( 1, 1, 3 ) ).Text );
		// The range runs past the end of chapter 1 into 2:1; the next line crosses from Genesis
		// into Exodus.
		Assert.Equal( new[] { "001001002", "001001003", "001002001" }, Locations( bible.ReadBibleText( new VerseRange( N( 1, 1, 2 ), N( 1, 2, 1 ) ) ) ) );
		Assert.Equal( new[] { "001050026", "002001001", "002001002" }, Locations( bible.ReadBibleText( new VerseRange( N( 1, 50, 26 ), N( 2, 1, 2 ) ) ) ) );
		// A semicolon-separated collection returns the verses of each entry in turn.
		Assert.Equal( new[] { "002001002", "003003016" }, Locations( bible.ReadBibleText( new VerseRangeCollection( "002001002;003003016" ) ) ) );
	}

	[Fact]
	public void GetChapterHasTheBookWhenTheTranslationHasItAndNoVersesPastItsEnd()
	{
		var bible = FindSaved();

		// Book 5 is not in this translation: the book and the verses are null, but the chapter
		// number asked for is kept.
		var missing = bible.GetChapter( N( 5, 1 ) );
		Assert.Null( missing.BibleBook );
		Assert.Null( missing.Verses );
		Assert.Equal( 1, missing.ChapterNumber );

		// Past the book's last chapter (John 30) the views still need the book.
		var pastEnd = bible.GetChapter( N( 3, 30 ) );
		Assert.Equal( ("John", SavedBibleFixture.Code), (pastEnd.BibleBook.FullName, pastEnd.TranslationCode) );
		// Verses is empty rather than null when the book exists.
		Assert.Empty( pastEnd.Verses );

		var present = bible.GetChapter( N( 2, 1 ) );
		Assert.Equal( "Exodus", present.BibleBook.FullName );
		Assert.Equal( new[] { "002001001", "002001002" }, Locations( present.Verses ) );
	}

	[Fact]
	public void TextPartsByTypeGiveOnlyThatType()
	{
		var titles = FindSaved().GetTextPartsByType( TextPartType.MidTextTitle );

		Assert.Equal( new[] { "001001001", "002001001" }, Locations( titles ) );
		Assert.Equal( new[] { "The Creation", "Names" }, titles.Select( v => v.TextTitle ) );
		// Each verse returned carries only its title part, so its Text is empty.
		Assert.All( titles, v => Assert.Equal( "", v.Text ) );
	}

	[Fact]
	public void SearchMatchesWholeWordsAndFollowsTheCaseRule()
	{
		var bible = FindSaved();
		// Results are sorted before comparison, so the order Search returns is not tested.
		string[] Find( string phrase, bool caseSensitive, VerseNumber from = null ) =>
			Locations( BibleInfo.Search( new BibleSearchParameters( bible, phrase, from, null, caseSensitive ) ) ).OrderBy( l => l ).ToArray();

		var god = new[] { "001001001", "001001003", "003003016" };
		// "god" matches only whole words, so "godly" in Exodus 1:2 is left out; the trailing space
		// on the next line changes nothing.
		Assert.Equal( god, Find( "god", false ) );
		Assert.Equal( god, Find( "god ", false ) );
		Assert.Empty( Find( "god", true ) );
		Assert.Equal( god, Find( "God", true ) );
		// The trailing * turns the word into a prefix, which adds "godly".
		Assert.Equal( new[] { "001001001", "001001003", "002001002", "003003016" }, Find( "god*", false ) );
		// Each verse matching either the quoted phrase or the single word is returned: Genesis 2:1
		// has "heavens were" and Exodus 2:1 has "went".
		Assert.Equal( new[] { "001002001", "002002001" }, Find( "\"heavens were\" went", false ) );
		// Starting from Exodus 1:1 leaves only John 3:16.
		Assert.Equal( new[] { "003003016" }, Find( "god", false, N( 2, 1, 1 ) ) );
		Assert.Throws<ArgumentException>( () => BibleInfo.Search( new BibleSearchParameters() ) );
	}

	[Fact]
	public void VerseIsUpdatedAndDeleted()
	{
		var bible = FindSaved();
		var verse = bible.ReadBibleText( N( 4, 13, 5 ) );
		// Inserting the title at index 0 moves the original text part to index 1, which is the
		// part edited next.
		verse.TextParts.Insert( 0, new TextPart( "Love", TextPartType.MidTextTitle ) );
		verse.TextParts[1].Text = "Is kind.";

		bible.UpdateVerse( verse );
		var updated = bible.ReadBibleText( N( 4, 13, 5 ) );
		Assert.Equal( ("Love", "Is kind."), (updated.TextTitle, updated.Text) );

		bible.DeleteVerse( N( 4, 13, 5 ) );
		// Reading a deleted verse gives null.
		Assert.Null( bible.ReadBibleText( N( 4, 13, 5 ) ) );
	}

	[Fact]
	public void TypedReferencesAreParsedWithTheLeadingTranslationAndAlternativeNames()
	{
		string bookNames = Path.Combine( Directory.GetCurrentDirectory(), "BookNames.sdf" );
		// An existing BookNames.sdf is moved to a temp file, so the test starts from a new
		// database; the finally block moves it back.
		string backup = File.Exists( bookNames ) ? Path.GetTempFileName() : null;
		if( backup != null )
		{
			File.Copy( bookNames, backup, true );
			File.Delete( bookNames );
		}
		var selected = SettingsBucket.DataBucket.ContainsKey( "SelectedBibles" ) ? SettingsBucket.DataBucket["SelectedBibles"] : null;
		try
		{
			// BookNames.sdf is made by nothing in the program yet; the names go in through 036.
			var connection = SqlCeDataManagerSupport.CreateConnectionString( bookNames );
			using( var engine = new SqlCeEngine( connection ) )
			{
				engine.CreateDatabase();
			}
			// Creates the single table that the book-name store reads and writes: a book id and
			// its names.
			SqlCeDataManagerSupport.RunNonQuerySQL( connection, new Collection<string> { "CREATE TABLE [BookNames] ([BookId] int NOT NULL, [Names] nvarchar(4000) NULL);" } );
			var names = new BookNameVersions();
			// Adds "Jhn" and "Joh" as extra names for book 3, John.
			names.NameVersions.Add( new NameVersionList( 3, "Jhn, Joh" ) );
			names.SaveSaveBookNameVersions();
			// A save with no names read, as OK in the editor with no book chosen, keeps them.
			new BookNameVersions().SaveSaveBookNameVersions();

			// Typed references are matched against the books of the selected Bibles, so the
			// fixture Bible is selected.
			CommonFunctions.SetObjectIntoSettingsBucket( "SelectedBibles", new Collection<BibleInfo> { FindSaved() } );

			Assert.Equal( "003003016", BibleInfo.ParseTypedVerseText( "Jn 3:16" ).ToString() );
			// Case and the missing space do not matter: "JN3:16" resolves like "Jn 3:16".
			Assert.Equal( "003003016", BibleInfo.ParseTypedVerseText( "JN3:16" ).ToString() );
			Assert.Equal( "004013004-004013007", BibleInfo.ParseTypedVerseText( "1 Cor 13:4-7" ).ToString() );
			// "50" alone keeps the previous book and is read as chapter 50; the double space in
			// "Gen  50" is accepted.
			Assert.Equal( "001001002-001002001;001050;001050", BibleInfo.ParseTypedVerseText( "Gen 1:2-2:1; 50; Gen  50" ).ToString() );
			// "1-2" is a chapter range, and "2:5" after the semicolon keeps Exodus.
			Assert.Equal( "002001-002002;002002005", BibleInfo.ParseTypedVerseText( "Exod 1-2; 2:5" ).ToString() );
			// After a comma, "18" is another verse in the same chapter, reached through the
			// alternative name "jhn".
			Assert.Equal( "003003016;003003018", BibleInfo.ParseTypedVerseText( "jhn 3:16, 18" ).ToString() );
			// An unknown book ("Rev"), a non-numeric chapter ("Gen one") or a number with no book
			// ("12") gives null.
			Assert.Null( BibleInfo.ParseTypedVerseText( "Rev 2:8" ) );
			Assert.Null( BibleInfo.ParseTypedVerseText( "Gen one" ) );
			Assert.Null( BibleInfo.ParseTypedVerseText( "12" ) );
		}
		finally
		{
			RestoreSetting( "SelectedBibles", selected );
			if( File.Exists( bookNames ) )
			{
				// The saved names are cleared before the file is deleted.
				var names = new BookNameVersions();
				names.NameVersions.Clear();
				names.SaveSaveBookNameVersions();
				File.Delete( bookNames );
			}
			if( backup != null )
			{
				File.Move( backup, bookNames );
			}
		}
	}

	[Fact]
	public void VerseNumbersAndRangesParseAndFormat()
	{
		var books = FindSaved().BibleBooks;
		var selected = SettingsBucket.DataBucket.ContainsKey( "SelectedBibles" ) ? SettingsBucket.DataBucket["SelectedBibles"] : null;
		var separator = SettingsBucket.DataBucket.ContainsKey( "ChapterVerseSeparator" ) ? SettingsBucket.DataBucket["ChapterVerseSeparator"] : null;
		try
		{
			var verse = new VerseNumber( "003003016" );
			Assert.Equal( (3, 3, 16), (verse.Book.Value, verse.Chapter.Value, verse.Verse.Value) );
			RestoreSetting( "SelectedBibles", null );
			// With no Bibles selected there are no book names to show, so the readable form is
			// empty.
			Assert.Equal( "", verse.ToString( true ) );

			CommonFunctions.SetObjectIntoSettingsBucket( "SelectedBibles", new Collection<BibleInfo> { FindSaved() } );
			RestoreSetting( "ChapterVerseSeparator", null );
			// With the separator setting removed, ":" is used.
			Assert.Equal( "John 3:16", verse.ToString( true ) );
			CommonFunctions.SetObjectIntoSettingsBucket( "ChapterVerseSeparator", "," );
			Assert.Equal( "John 3,16", verse.ToString( true ) );
			// When both ends share book and chapter, the end shows only its verse: "Gen 1,2 - 3".
			Assert.Equal( "Gen 1,2 - 3", new VerseRange( "001001002", "001001003" ).ToString( true ) );
			// When the ends are in different books, both are written in full, with the separator
			// passed in.
			Assert.Equal( "Gen 1:1 - Exod 1:5", new VerseRange( N( 1, 1, 1 ), N( 2, 1, 5 ) ).ToString( books, true, ":" ) );
			// A range with a null end formats as its single start verse.
			Assert.Equal( "001001001", new VerseRange( N( 1, 1, 1 ), null ).ToString() );

			var ranges = new VerseRangeCollection( "001001002-001001003;003003016" );
			Assert.Equal( "001001002-001001003;003003016", ranges.ToString() );
			Assert.Equal( "Gen 1:2 - 3; Jn 3:16", ranges.ToString( books, true, ":" ) );
			// Comparisons order by book, then chapter, then verse; == compares values, and the
			// HashSet lookup depends on equal values giving equal hashes.
			Assert.True( N( 1, 50, 26 ) < N( 2, 1, 1 ) && N( 2, 1, 1 ) <= N( 2, 1, 1 ) && N( 3, 3, 16 ) == verse );
			Assert.Contains( N( 3, 3, 16 ), new HashSet<VerseNumber> { verse } );
		}
		finally
		{
			RestoreSetting( "SelectedBibles", selected );
			RestoreSetting( "ChapterVerseSeparator", separator );
		}
	}

	static void RestoreSetting( string key, object value )
	{
		// Null stands for "was not set", so the key is removed rather than stored as null.
		if( value != null )
		{
			CommonFunctions.SetObjectIntoSettingsBucket( key, value );
		}
		else
		{
			SettingsBucket.DataBucket.Remove( key );
		}
	}

	[Fact]
	public void ResourceHandlerInstallsListsAndRemovesBibles()
	{
		using var temp = new TempFolder();
		// The source is saved in a temp folder, outside the Bibles folder; the zip holds a copy
		// under the entry name T037Z.btx.
		var source = new BibleInfo( temp.File( "T037R.btx" ) ) { Title = "Installed", Code = "T037R" };
		source.SaveBibleInformation();
		using( var zip = ZipFile.Open( temp.File( "bibles.zip" ), ZipArchiveMode.Create ) )
		{
			zip.CreateEntryFromFile( source.SourcePath, "T037Z.btx" );
		}
		var handler = new Source.BibleData.ResourceUpdateHandler();
		var changed = new List<string>();
		// Records the path carried by each AvailableResourcesChanged event; installing the file
		// and then the zip must raise exactly two, in that order.
		AvailableResourcesChangedEventHandler listener = e => changed.Add( e.Resource?.SourcePath );
		BibleInfo.AvailableResourcesChanged += listener;
		try
		{
			handler.ApplyNewResource( source.SourcePath );
			handler.ApplyNewResource( temp.File( "bibles.zip" ) );

			string installed = Path.Combine( fixture.BiblesFolder, "T037R.btx" ), unzipped = Path.Combine( fixture.BiblesFolder, "T037Z.btx" );
			Assert.Equal( new[] { installed, unzipped }, changed );
			// Both installed copies keep the title "Installed", so two are listed.
			Assert.Equal( 2, handler.FindAvailableResources().Count( r => r.Title == "Installed" ) );

			// Resources are removed by their installed paths in the Bibles folder.
			handler.RemoveResource( installed );
			handler.RemoveResource( unzipped );

			Assert.False( File.Exists( installed ) || File.Exists( unzipped ) );
			Assert.DoesNotContain( handler.FindAvailableResources(), r => r.Title == "Installed" );
			Assert.Contains( handler.FindAvailableResources(), r => r.Title == "Test Bible" );
		}
		finally
		{
			// The handler is detached from the static event, and the installed copies are deleted
			// even when an assertion failed.
			BibleInfo.AvailableResourcesChanged -= listener;
			BibleInfo.DeleteSourceFile( Path.Combine( fixture.BiblesFolder, "T037R.btx" ) );
			BibleInfo.DeleteSourceFile( Path.Combine( fixture.BiblesFolder, "T037Z.btx" ) );
		}
	}
}
