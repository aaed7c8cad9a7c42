/*
 * Tests book storage in the program folder's Books folder: a book imported from a sample ini file,
 * edits read back, a chapter deleted, wildcard search, locations resolved from their text, and
 * install and removal through the resource handler. CreateBook writes the book info first and then
 * saves each chapter after filling in its texts. Find picks one book by code from the list of
 * available books, so each assertion checks a freshly read book. Each test uses its own book code
 * and calls Remove in finally, which deletes that code's files and then the Books folder if
 * nothing else is left in it.
 */
using System.Collections.ObjectModel;
using System.IO.Compression;
using Bible.Common;
using Component.BooksTools.Import;
using Source.BookData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Jobs of 038 Source.BookData, 016 (search) and 017 (import, editor) over the SQL CE stand-in.
/// Books go to the test output folder's Books\ (the program folder), each test with its own codes;
/// tests that use that folder belong in this collection.
/// </summary>
[Collection( "Books folder" )]
public class BookDataTests
{
	/// <summary>
	/// The folder where the tests expect every saved or installed book's SourcePath to point.
	/// </summary>
	static readonly string BooksFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Books" );

	/// <summary>
	/// Chapter titles are numbered from zero: three chapter arrays give "Chapter 0", "Chapter 1"
	/// and "Chapter 2". The deletion test depends on this.
	/// </summary>
	static BookInfo CreateBook( string code, params string[][] chapters )
	{
		var book = new BookInfo { Code = code, Title = code + " title", Language = "en" };
		BookInfo.DeleteSourceFile( code );
		book.SaveBookInfo();
		for( int i = 0; i < chapters.Length; i++ )
		{
			var chapter = new BookChapter { Title = "Chapter " + i };
			book.Chapters.Add( chapter );
			foreach( var text in chapters[i] )
			{
				chapter.TextItems.Add( new ChapterText { Text = text, Type = BookTextType.ParagraphText } );
			}
			chapter.SaveChapterInformation();
		}
		return book;
	}

	/// <summary>
	/// Returns null when no book has the code, and throws if more than one book carries it.
	/// </summary>
	static BookInfo Find( string code ) => BookInfo.FindAvailableBooks().SingleOrDefault( b => b.Code == code );

	static void Remove( params string[] codes )
	{
		foreach( var code in codes )
		{
			BookInfo.DeleteSourceFile( Path.Combine( BooksFolder, code + ".bk" ) );
		}
		// Directory.Delete without the recursive flag throws IOException when the folder still
		// holds files, and DirectoryNotFoundException derives from IOException. Swallowing it
		// means the folder goes only when empty, and cleanup never fails the test.
		try { Directory.Delete( BooksFolder ); } catch( IOException ) { }
	}

	[Fact]
	public void LegacyBookImportsItsChaptersAndSectionsInOrder()
	{
		try
		{
			// The sample ini is read from beside the test assembly. The last argument is the
			// author name that the test then expects in book.Authors.
			new LegacyImportProcessor().ProcessFile( Path.Combine( AppContext.BaseDirectory, "LegacyBook", "sample.ini" ), "", "A. Author" );

			var book = Find( "BDSMPL" );
			Assert.Equal( Path.Combine( BooksFolder, "BDSMPL.bk" ), book.SourcePath );
			Assert.Equal( ("Sample Book", "A. Author"), (book.Title, book.Authors) );
			Assert.Equal( new[] { "Introduction", "ch02" }, book.Chapters.Select( c => c.Title ) );
			// Chapter and paragraph sequence numbers start at zero.
			Assert.Equal( new[] { 0, 1 }, book.Chapters.Select( c => c.SequenceNo ) );
			Assert.Equal( new[] { "First paragraph with a \"quoted\" word.", "Cites Jn 3:16 and 1 Cor 13:4-7." },
			              book.Chapters[0].TextItems.Select( t => t.Text ) );
			// The double space in the source text is expected to come through unchanged.
			Assert.Equal( new[] { "Second chapter opens  here.", "\"Łaska\" closes it." }, book.Chapters[1].TextItems.Select( t => t.Text ) );
			Assert.Equal( new[] { 0, 1 }, book.Chapters[1].TextItems.Select( t => t.SequenceNo ) );
			// A location reads as code|chapter|paragraph, with both numbers zero-based: second
			// chapter 1, second paragraph 1.
			Assert.Equal( "BDSMPL|1|1", book.Chapters[1].TextItems[1].ResourceLocation.ToString() );
		}
		finally
		{
			Remove( "BDSMPL" );
		}
	}

	[Fact]
	public void EditedSectionsAndChapterAreReadBack()
	{
		try
		{
			var book = CreateBook( "BDEDIT", new[] { "one", "two", "three" } );
			var chapter = book.Chapters[0];
			var texts = chapter.TextItems;
			// As the editor does: retype a section, move one up, delete one, add one.
			texts[0].Text = "one edited";
			texts[0].Type = BookTextType.ChapterHeader;
			var third = texts[2];
			texts.Remove( third );
			texts.Insert( 0, third );
			// Traced: [one, two, three] becomes [one edited, two, three]; moving the third to the
			// front gives [three, one edited, two]; removing index 2 drops "two"; adding gives
			// [three, one edited, four].
			texts.Remove( texts[2] );
			texts.Add( new ChapterText { Text = "four", Type = BookTextType.ParagraphText } );
			chapter.Title = "Renamed";
			chapter.ChapterSummary = "Summary";
			// The chapter is saved before the book info is updated, and the reread checks both.
			chapter.SaveChapterInformation();
			book.Authors = "Someone";
			book.UpdateBookInfo();

			var reread = Find( "BDEDIT" );
			Assert.NotSame( book, reread );
			Assert.Equal( "Someone", reread.Authors );
			Assert.Equal( ("Renamed", "Summary"), (reread.Chapters[0].Title, reread.Chapters[0].ChapterSummary) );
			Assert.Equal( new[] { "three", "one edited", "four" }, reread.Chapters[0].TextItems.Select( t => t.Text ) );
			// After the reorder the saved sequence numbers run 0 to 2 again, following list order.
			Assert.Equal( new[] { 0, 1, 2 }, reread.Chapters[0].TextItems.Select( t => t.SequenceNo ) );
			Assert.Equal( BookTextType.ChapterHeader, reread.Chapters[0].TextItems[1].Type );
		}
		finally
		{
			Remove( "BDEDIT" );
		}
	}

	[Fact]
	public void DeletedChapterGoesAndTheNextTakesItsPlace()
	{
		try
		{
			var book = CreateBook( "BDDEL", new[] { "a" }, new[] { "b" }, new[] { "c" } );
			// The chapter count drops in memory before anything is saved.
			book.DeleteBookChapter( book.Chapters[0].Id );
			Assert.Equal( 2, book.Chapters.Count );
			book.UpdateBookInfo();

			var reread = Find( "BDDEL" );
			Assert.Equal( new[] { "Chapter 1", "Chapter 2" }, reread.Chapters.Select( c => c.Title ) );
			Assert.Equal( new[] { 0, 1 }, reread.Chapters.Select( c => c.SequenceNo ) );
			// With the first chapter gone, the remaining chapters renumber to 0 and 1, so chapter
			// 1 is now the one holding "c".
			Assert.Equal( "c", new BookLocation( "BDDEL|1|0" ).GetBookChapter().TextItems[0].Text );
		}
		finally
		{
			Remove( "BDDEL" );
		}
	}

	[Fact]
	public void SearchTakesWildcardsAndCase()
	{
		try
		{
			var book = CreateBook( "BDSRCH", new[] { "Grace and peace", "the GRACE of God", "nothing here" }, new[] { "Łaska wam", "a grape" } );
			// Searches only this book, so other books in the folder cannot add hits.
			Collection<ChapterText> Search( string phrase, bool caseSensitive ) =>
				BookInfo.Search( new BookSearchParameters( new Collection<BookInfo> { book }, phrase, caseSensitive ) );

			var found = Search( "gra?e", false );
			// With case ignored, "?" stands for one character and matches Grace, GRACE and grape,
			// at chapter 0 paragraphs 0 and 1 and at chapter 1 paragraph 1.
			Assert.Equal( new[] { "BDSRCH|0|0", "BDSRCH|0|1", "BDSRCH|1|1" }, found.Select( t => t.ResourceLocation.ToString() ) );
			Assert.Same( book.Chapters[0], found[0].ParentChapter );
			// When case counts, only the upper-case GRACE matches.
			Assert.Equal( new[] { "the GRACE of God" }, Search( "GR*E", true ).Select( t => t.Text ) );
			// A wildcard stays inside a word, as 016 highlights it: "nothing here" is no hit.
			Assert.Equal( new[] { "Grace and peace", "the GRACE of God", "a grape" }, Search( "g*e", false ).Select( t => t.Text ) );
			// Two words give a hit for a paragraph holding either one. Ignoring case also pairs ł
			// with Ł.
			Assert.Equal( new[] { "Grace and peace", "Łaska wam" }, Search( "peace łaska", false ).Select( t => t.Text ) );
			// When case counts, lower-case "łaska" misses "Łaska".
			Assert.Empty( Search( "łaska", true ) );
		}
		finally
		{
			Remove( "BDSRCH" );
		}
	}

	[Fact]
	public void BookLocationFromItsTextFindsChapterAndParagraph()
	{
		try
		{
			var book = CreateBook( "BDLOC", new[] { "first" }, new[] { "second", "third" } );
			// Saving info empties the book cache; the location must still resolve the code.
			book.UpdateBookInfo();

			// The location is parsed from its text form, code|chapter|paragraph.
			var location = new BookLocation( "BDLOC|1|1" );
			Assert.True( location.IsValid() );
			var chapter = location.GetBookChapter();
			Assert.Equal( "Chapter 1", chapter.Title );
			Assert.Equal( "third", chapter.TextItems[location.ParagraphNumber.Value].Text );
			// Both == and Equals compare by value, because the two objects are built separately.
			Assert.True( location == chapter.TextItems[1].ResourceLocation );
			Assert.True( location.Equals( chapter.TextItems[1].ResourceLocation ) );
			// The readable form with its flag set is the book title, then the chapter title, then
			// the paragraph number in parentheses.
			Assert.Equal( "BDLOC title; Chapter 1, (1)", location.GetReadableLocation( true ) );
			// There is no chapter 2, so no chapter is returned.
			Assert.Null( new BookLocation( "BDLOC|2" ).GetBookChapter() );
			Assert.False( new BookLocation( "NOSUCHBOOK|0" ).IsValid() );
		}
		finally
		{
			Remove( "BDLOC" );
		}
	}

	[Fact]
	public void BookIsInstalledAndRemovedThroughTheResourceHandler()
	{
		// The temporary folder is disposed when the test ends, together with the copy and the zip.
		using var folder = new TempFolder();
		try
		{
			var source = CreateBook( "BDRES", new[] { "text" } ).SourcePath;
			var copy = folder.File( "BDRES.bk" );
			// The copy stays outside Books, so it is still there to install after the source is
			// deleted.
			File.Copy( source, copy );
			using( var zip = ZipFile.Open( folder.File( "books.zip" ), ZipArchiveMode.Create ) )
			{
				// The archive holds the same book under another file name, so installing it adds a
				// second book file.
				zip.CreateEntryFromFile( source, "BDZIP.bk" );
			}
			// Deleting the source first means the books found later can only come from
			// ApplyNewResource.
			BookInfo.DeleteSourceFile( source );
			var handler = new ResourceUpdateHandler();
			Assert.DoesNotContain( handler.FindAvailableResources(), r => Path.GetFileName( r.SourcePath ) == "BDRES.bk" );

			handler.ApplyNewResource( copy );
			handler.ApplyNewResource( folder.File( "books.zip" ) );
			// Only paths in the Books folder are counted, so files in the temporary folder are
			// left out.
			var installed = handler.FindAvailableResources().Where( r => r.SourcePath.StartsWith( BooksFolder ) ).Select( r => Path.GetFileName( r.SourcePath ) ).ToList();
			Assert.Contains( "BDRES.bk", installed );
			Assert.Contains( "BDZIP.bk", installed );
			Assert.Equal( "text", new BookLocation( "BDRES|0|0" ).GetBookChapter().TextItems[0].Text );

			handler.RemoveResource( Path.Combine( BooksFolder, "BDRES.bk" ) );
			Assert.False( File.Exists( Path.Combine( BooksFolder, "BDRES.bk" ) ) );
			Assert.DoesNotContain( handler.FindAvailableResources(), r => Path.GetFileName( r.SourcePath ) == "BDRES.bk" );
		}
		finally
		{
			Remove( "BDRES", "BDZIP" );
		}
	}
}
