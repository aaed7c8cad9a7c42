using System.Collections.ObjectModel;
using Bible.Common;
using Component.BibleTools.Import;
using Source.BibleBookNamesData;
using Source.BibleData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Jobs of 010 (Bible import and text editor) and 006 (alternative book names) over 036/037 and
/// the SQL CE stand-in. Bibles go to the test output folder's Bibles\ (the program folder), each
/// test with its own codes; tests that use that folder belong in this collection.
/// </summary>
[Collection( "Bible data" )]
public class BibleToolsTests
{
	static readonly string BiblesFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Bibles" );
	static readonly string Samples = Path.Combine( AppContext.BaseDirectory, "BibleImport" );

	static (List<string> Steps, List<ImportFinishedEventArgs> Finished) Import( IImportProcessor processor, string file )
	{
		var steps = new List<string>();
		var finished = new List<ImportFinishedEventArgs>();
		processor.ImportStep += ( s, e ) => steps.Add( e.Message );
		processor.ImportFinished += ( s, e ) => finished.Add( e );
		processor.ProcessFile( Path.Combine( Samples, file ) );
		return (steps, finished);
	}

	static BibleInfo Find( string code ) => BibleInfo.FindAvailableBibles().SingleOrDefault( b => b.Code == code );

	static void Remove( string code )
	{
		BibleInfo.DeleteSourceFile( Path.Combine( BiblesFolder, code + ".btx" ) );
		try { Directory.Delete( BiblesFolder ); } catch( IOException ) { }
	}

	[Fact]
	public void DorledexImportGivesBooksAndVersesAndAnImportIntoAnExistingCodeFails()
	{
		try
		{
			var (steps, finished) = Import( new DorledexImportProcessor(), "sample.xml" );

			Assert.False( Assert.Single( finished ).IsError );
			Assert.Equal( new[] { "publisher: Nobody\r\ndate: 2001-01-01", "Genesis", "Matthew" }, steps );
			var bible = Find( "BTXML" );
			Assert.Equal( ("Sample XML Bible", "en", "Public domain", "OT"), (bible.Title, bible.Language, bible.Copyright, bible.OldTestamentName) );
			Assert.Equal( new[] { "1 Gen Genesis 1", "40 40 Matthew 1" },
			              bible.BibleBooks.Select( b => $"{b.Code.Book} {b.ShortName} {b.FullName} {b.ChapterCount}" ) );

			var genesis = bible.ReadChapterText( new VerseNumber( 1, 1 ) );
			Assert.Equal( new int?[] { 1, 2 }, genesis.Select( v => v.Location.Verse ) );
			Assert.Equal( ("The Creation", "In the beginning God created the heaven and the earth."), (genesis[0].TextTitle, genesis[0].Text) );
			Assert.Equal( "And the earth was(H430; H1254) without form, [*a note*] and void.", genesis[1].Text );
			Assert.Equal( "The book of the generation(G1078).", bible.ReadBibleText( new VerseNumber( 40, 1, 1 ) ).Text );

			// The code exists now: the second import stops before any verse is added.
			var (_, again) = Import( new DorledexImportProcessor(), "sample.xml" );
			Assert.True( Assert.Single( again ).IsError );
			Assert.Equal( 2, bible.ReadChapterText( new VerseNumber( 1, 1 ) ).Count );
			Assert.Single( bible.ReadChapterText( new VerseNumber( 40, 1 ) ) );
		}
		finally
		{
			Remove( "BTXML" );
		}
	}

	/// <summary>
	/// The .bnf and .tin are read and saved; then ProcessFile calls CommonFunctions.DoEvents (WPF),
	/// which throws under CoreCLR, so the import ends here with the error flag and the .trn verse
	/// step is not reached.
	/// </summary>
	[Fact]
	public void LegacyImportReadsTheBooksAndSavesTheDetailsBeforeTheVerseStep()
	{
		try
		{
			var (steps, finished) = Import( new LegacyImportProcessor(), "sample.bnf" );

			Assert.Equal( new[] { "1\tGenesis", "2\tExodus" }, steps );
			Assert.True( Assert.Single( finished ).IsError );
			var bible = Find( "BTLEG" );
			Assert.Equal( ("Sample Translation", "en", "Public domain\r\nNo rights reserved", new Version( 1, 10, 0, 0 )),
			              (bible.Title, bible.Language, bible.Copyright, bible.Version) );
			Assert.Equal( "A sample translation.\nSecond info line.\n", bible.BibleInfoText );
			Assert.Equal( ("Verse", "Chapter", "Psalm", NumberingType.Arabic), (bible.VerseName, bible.ChapterName, bible.PsalmName, bible.NumberingType) );
			Assert.Equal( ("Old Testament", "New Testament", "Apocrypha"), (bible.OldTestamentName, bible.NewTestamentName, bible.ApocryphaName) );
		}
		finally
		{
			Remove( "BTLEG" );
		}
	}

	[Fact]
	public void ImportOfAFileNotOfTheFormatEndsWithTheErrorFlag()
	{
		var (_, finished) = Import( new DorledexImportProcessor(), "sample.bnf" );

		Assert.True( Assert.Single( finished ).IsError );
	}

	/// <summary>
	/// As BibleTextEditor saves a chapter: deleted verses first, then every verse left is updated
	/// with its parts in their order.
	/// </summary>
	[Fact]
	public void EditedVersesAreUpdatedAndDeleted()
	{
		try
		{
			var bible = new BibleInfo { Code = "BTEDIT", Title = "Edit", Language = "en" };
			bible.BibleBooks.Add( new BibleBook { Code = new VerseNumber( 1 ), ShortName = "Gen", FullName = "Genesis" } );
			bible.SaveBibleInformation();
			bible.AddBibleVerses( new Collection<VerseText>
			{
				new VerseText( bible, new VerseNumber( 1, 1, 1 ), "one" ),
				new VerseText( bible, new VerseNumber( 1, 1, 2 ), "two" ),
				new VerseText( bible, new VerseNumber( 1, 1, 3 ), "three" ),
			} );

			var verses = bible.ReadChapterText( new VerseNumber( 1, 1 ) );
			verses[0].TextParts[0].Text = "first";
			verses[0].TextParts.Insert( 0, new TextPart( "Heading", TextPartType.MidTextTitle ) );
			bible.DeleteVerse( new VerseNumber( verses[2].Location ) );
			verses.RemoveAt( 2 );
			foreach( var verse in verses )
			{
				bible.UpdateVerse( verse );
			}

			var read = bible.ReadChapterText( new VerseNumber( 1, 1 ) );
			Assert.Equal( new int?[] { 1, 2 }, read.Select( v => v.Location.Verse ) );
			Assert.Equal( new[] { (TextPartType.MidTextTitle, "Heading"), (TextPartType.Text, "first") },
			              read[0].TextParts.Select( p => (p.TextType, p.Text) ) );
			Assert.Equal( "two", read[1].Text );
		}
		finally
		{
			Remove( "BTEDIT" );
		}
	}

	/// <summary>
	/// As BooksNamesEditor saves: the names typed for a book ("," or ";") go to BookNames.sdf in the
	/// current folder, which is made on first use; ParseTypedVerseText then knows them.
	/// </summary>
	[Fact]
	public void SavedAlternativeBookNamesAreReadBackAndParsed()
	{
		string file = Path.GetFullPath( "BookNames.sdf" );
		bool existed = File.Exists( file );
		var original = existed ? new BookNameVersions().NameVersions.Select( n => (n.BookNumber, n.VersionListString) ).ToList() : null;
		try
		{
			var names = new BookNameVersions();
			names.NameVersions.Add( new NameVersionList( 2, "Qxodus, Qx;" ) );
			names.SaveSaveBookNameVersions();

			var read = new BookNameVersions().NameVersions.Single( n => n.BookNumber == 2 );
			Assert.Equal( "Qxodus;Qx", read.VersionListString );
			var range = Assert.Single( BibleInfo.ParseTypedVerseText( "qx 3:4" ) );
			Assert.Equal( (2, 3, 4), (range.VerseFrom.Book, range.VerseFrom.Chapter, range.VerseFrom.Verse) );
		}
		finally
		{
			if( existed )
			{
				var restore = new BookNameVersions();
				restore.NameVersions.Clear();
				original.ForEach( n => restore.NameVersions.Add( new NameVersionList( n.BookNumber, n.VersionListString ) ) );
				restore.SaveSaveBookNameVersions();
			}
			else
			{
				File.Delete( file );
			}
		}
	}
}
