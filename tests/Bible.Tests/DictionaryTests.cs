/*
 * Tests dictionary files in the program folder's Dict folder: importing the sample .dct file,
 * editor calls that save info and entries, install and removal through the resource handler with
 * its change events, and failed imports. Import wires the processor's events before ProcessFile
 * and hands back the finished event, which every test uses to judge success. Each test uses its
 * own dictionary code and calls Remove at the end, which deletes that file and the Dict folder
 * only when it is empty.
 */
using Bible.Common;
using Bible.Common.Resource;
using Component.DictionaryTools.Import;
using Source.DictionaryData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Jobs of 040 Source.DictionaryData and 023 DictionaryTools, in the Dict folder of the program folder (the test
/// output folder). Each test uses its own dictionary code and removes its files and an empty Dict folder.
/// </summary>
public class DictionaryTests
{
	/// <summary>
	/// The path is rebuilt on each access.
	/// </summary>
	static string DictFolder => Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Dict" );

	static DictionaryInfo Find( string code ) => DictionaryInfo.FindAvailableDictionaries().FirstOrDefault( d => d.Code == code );

	static void Remove( string code )
	{
		DictionaryInfo.FindAvailableDictionaries();
		DictionaryInfo.DeleteSourceFile( Path.Combine( DictFolder, code + ".dict" ) );
		// The folder is deleted only when nothing is left in it, so files that other tests still
		// use survive.
		if( Directory.Exists( DictFolder ) && !Directory.EnumerateFileSystemEntries( DictFolder ).Any() )
		{
			Directory.Delete( DictFolder );
		}
	}

	/// <summary>
	/// The handlers must be attached before ProcessFile runs. The result is null if ImportFinished
	/// is not raised during that call. Passing null for steps skips recording steps.
	/// </summary>
	static ImportFinishedEventArgs Import( string dctPath, List<ImportStepEventArgs> steps )
	{
		ImportFinishedEventArgs finished = null;
		IImportProcessor processor = new LegacyImportProcessor();
		if( steps != null )
		{
			processor.ImportStep += ( s, e ) => steps.Add( e );
		}
		processor.ImportFinished += ( s, e ) => finished = e;
		processor.ProcessFile( dctPath );
		return finished;
	}

	[Fact]
	public void LegacyImportMakesADictionaryWhoseEntriesAndExplanationsReadBack()
	{
		var sample = Path.Combine( AppContext.BaseDirectory, "Data", "Dictionary", "sample.dct" );
		var steps = new List<ImportStepEventArgs>();
		try
		{
			var finished = Import( sample, steps );

			Assert.False( finished.IsError, finished.Message );
			Assert.Contains( sample, finished.Message );
			// The first step message holds the title, code and language, each followed by CRLF.
			Assert.Equal( "Sample Bible Dictionary\r\nSBD\r\nen\r\n", steps[0].Message );
			Assert.True( File.Exists( Path.Combine( DictFolder, "SBD.dict" ) ) );

			var dictionary = Find( "SBD" );
			Assert.Equal( "Sample Bible Dictionary", dictionary.Title );
			Assert.Equal( "en", dictionary.Language );
			Assert.Equal( new[] { "Abba", "Adam", "Zion" }, dictionary.ReadAllEntries( true ) );
			// The backslash-n in the text comes back as two literal characters, not a line break.
			Assert.Equal( "The first man. See Genesis 2:7.\\nAlso Romans 5:14.", dictionary.ReadEntryExplanation( "Adam" ) );
			// The document's text form is the dictionary title, then a space, then the entry word.
			Assert.Equal( "Sample Bible Dictionary Zion", new DictionaryDocument( "Zion", "SBD" ).ToString() );

			Remove( "SBD" );
			// Importing again after removal gives the same three entries.
			Assert.False( Import( sample, null ).IsError );
			Assert.Equal( 3, Find( "SBD" ).ReadAllEntries( true ).Count );
		}
		finally
		{
			Remove( "SBD" );
		}
	}

	[Fact]
	public void EditorSavesInfoAndEntriesAndRefusesAnEmptyText()
	{
		try
		{
			var dictionary = new DictionaryInfo { Title = "Editor Test", Code = "TEDT", Language = "en", Version = new Version( 1, 0 ) };
			dictionary.SaveDictionaryInfo();
			dictionary.AddDictionaryEntry( "Bethel", "House of God." );

			dictionary.Title = "Editor Test Renamed";
			// Saving again after the rename is expected to update the info, not add a second
			// dictionary.
			dictionary.SaveDictionaryInfo();
			dictionary.UpdateDictionaryEntry( "Bethel", "House of God. See Genesis 28:19." );
			// Updating a word that is not yet present is expected to add it.
			dictionary.UpdateDictionaryEntry( "Dan", "A tribe of Israel." );
			// An empty explanation is refused with ArgumentNullException.
			Assert.Throws<ArgumentNullException>( () => dictionary.UpdateDictionaryEntry( "Dan", "" ) );

			var read = Find( "TEDT" );
			Assert.Equal( ("Editor Test Renamed", new Version( 1, 0 )), (read.Title, read.Version) );
			Assert.Equal( new[] { "Bethel", "Dan" }, read.ReadAllEntries( true ) );
			Assert.Equal( "House of God. See Genesis 28:19.", read.ReadEntryExplanation( "Bethel" ) );
			Assert.Equal( "A tribe of Israel.", read.ReadEntryExplanation( "Dan" ) );

			read.DeleteDictionaryEntry( "Bethel" );
			Assert.Equal( new[] { "Dan" }, read.ReadAllEntries( false ) );
			// A deleted entry gives a null explanation.
			Assert.Null( read.ReadEntryExplanation( "Bethel" ) );
		}
		finally
		{
			Remove( "TEDT" );
		}
	}

	[Fact]
	public void ResourceHandlerInstallsListsAndRemovesADictionary()
	{
		using var folder = new TempFolder();
		// A dictionary saved in the temporary folder plays the part of a downloaded file.
		var download = new DictionaryInfo( folder.File( "TINS.dict" ) ) { Title = "Installed Test", Code = "TINS" };
		download.SaveDictionaryInfo();
		var changes = new List<ResourceChangeType>();
		AvailableResourcesChangedEventHandler changed = e => changes.Add( e.ChangeType );
		DictionaryInfo.AvailableResourcesChanged += changed;
		IResourceHandler handler = new ResourceUpdateHandler();
		try
		{
			handler.ApplyNewResource( download.SourcePath );

			var installed = handler.FindAvailableResources().Single( r => r.Title == "Installed Test" );
			// The installed copy keeps its file name but lives in the Dict folder.
			Assert.Equal( Path.Combine( DictFolder, "TINS.dict" ), installed.SourcePath );

			handler.RemoveResource( installed.SourcePath );

			Assert.False( File.Exists( installed.SourcePath ) );
			Assert.DoesNotContain( handler.FindAvailableResources(), r => r.Title == "Installed Test" );
			// The test expects exactly one added event and then one removed event, in that order.
			Assert.Equal( new[] { ResourceChangeType.ResourceAdded, ResourceChangeType.ResourceRemoved }, changes );
		}
		finally
		{
			// The handler comes off the static event before cleanup, so it does not outlive the
			// test.
			DictionaryInfo.AvailableResourcesChanged -= changed;
			Remove( "TINS" );
		}
	}

	[Fact]
	public void ImportOfAMissingOrMalformedFileEndsWithTheErrorFlag()
	{
		using var folder = new TempFolder();
		var steps = new List<ImportStepEventArgs>();

		Assert.True( Import( folder.File( "missing.dct" ), steps ).IsError );

		// A header and an index file alone are still expected to fail the import.
		File.WriteAllText( folder.File( "short.dct" ), "DICT§1.0\r\nTitle§Short\r\nCode§TSHORT\r\nLanguage§en\r\n" );
		File.WriteAllText( folder.File( "short.idx" ), "Abba;000000001 4;" );
		Assert.True( Import( folder.File( "short.dct" ), steps ).IsError );

		// A failed import raises no step events.
		Assert.Empty( steps );
		Assert.False( File.Exists( Path.Combine( DictFolder, "TSHORT.dict" ) ) );
	}
}
