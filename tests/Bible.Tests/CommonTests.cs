/*
 * Tests shared helpers: INI parsing, zip extraction, XML serialization, the synchronized queue,
 * the settings bucket's change events and the static message channels. File tests work in a
 * TempFolder that is disposed at the end. Tests that subscribe to static events unsubscribe in
 * finally, so handlers do not outlive them or see other tests' traffic.
 */
using System.Collections.ObjectModel;
using System.IO.Compression;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Common.XML;
using Bible.Data.Common;
using Xunit;

namespace Bible.Tests;

/// <summary>Jobs of 001 Bible.Common.</summary>
public class CommonTests
{
	[Fact]
	public void IniFileIsReadBySectionAndKeepsTheLastOfADuplicateKey()
	{
		using var folder = new TempFolder();
		var ini = folder.File( "book.ini" );
		// The key before the first section is expected to be ignored, and a value is split at its
		// first "=", so Title keeps "A=B".
		File.WriteAllText( ini, "ignored=1\n[Main]\nTitle=A=B\n\n[Chapters]\n1=one.txt\n" );

		var parser = new IniFileParser( ini );

		Assert.Equal( "A=B", parser.GetSectionKeysAndValues( "Main" )["Title"] );
		Assert.Equal( "one.txt", parser.GetSectionKeysAndValues( "Chapters" )["1"] );
		// Section names are matched by case: "main" finds nothing and yields null, not an empty
		// set.
		Assert.Null( parser.GetSectionKeysAndValues( "main" ) );

		File.WriteAllText( ini, "[Main]\nTitle=a\nTitle=b\n" );
		// When a key repeats, the later value wins.
		Assert.Equal( "b", new IniFileParser( ini ).GetSectionKeysAndValues( "Main" )["Title"] );
	}

	[Fact]
	public void ZipIsExtractedAndAnEntryLeavingTheFolderIsSkipped()
	{
		using var folder = new TempFolder();
		var zip = folder.File( "update.zip" );
		using( var archive = ZipFile.Open( zip, ZipArchiveMode.Create ) )
		{
			// There are three entries: a normal file, one whose "../" would land outside the
			// target folder, and a directory entry ending in "/".
			foreach( var name in new[] { "Bibles/KJV.btx", "../escaped.txt", "Bibles/" } )
			{
				using var writer = new StreamWriter( archive.CreateEntry( name ).Open() );
				writer.Write( name );
			}
		}
		var target = folder.File( "out" );

		var written = ZipCompression.ExtractZipFile( zip, null, target );

		// Only the normal file is listed as written; the directory entry and the escaping entry
		// are not.
		Assert.Equal( new[] { Path.Combine( target, "Bibles/KJV.btx" ) }, written );
		Assert.Equal( "Bibles/KJV.btx", File.ReadAllText( written[0] ) );
		// out/../escaped.txt would resolve to the temporary folder itself, and nothing is written
		// there.
		Assert.False( File.Exists( folder.File( "escaped.txt" ) ) );
	}

	[Fact]
	public void XmlSerializationRoundTrips()
	{
		using var folder = new TempFolder();
		var file = folder.File( "settings.xml" );
		var settings = new Collection<ExtendedProperty> { new ExtendedProperty( "Font", "Arial" ), new ExtendedProperty( "Size", "12" ) };

		Serialization.XmlSerialize( settings, file );
		var read = Serialization.XmlDeserialize<Collection<ExtendedProperty>>( file );

		Assert.Equal( new[] { "Font=Arial", "Size=12" }, read.Select( p => p.Name + "=" + p.Value ) );
	}

	[Fact]
	public void SyncQueueTimesOutAndInterruptsAfterQueuedItems()
	{
		var queue = new SyncQueue<string>();
		// On an empty queue, a timed Dequeue returns null instead of blocking.
		Assert.Null( queue.Dequeue( 20 ) );

		queue.Enqueue( "first" );
		queue.Enqueue( "second" );
		Assert.Equal( 2, queue.Count );
		Assert.Equal( "first", queue.Peek() );
		// Items queued before Interrupt still come out in order. After that, an untimed Dequeue
		// returns null rather than waiting.
		queue.Interrupt();

		Assert.Equal( "first", queue.Dequeue() );
		Assert.Equal( "second", queue.Dequeue() );
		Assert.Null( queue.Dequeue() );

		// Uninterrupt lets the queue deliver again. The long timeout is not used up, because the
		// item is already waiting.
		queue.Uninterrupt();
		queue.Enqueue( "third" );
		Assert.Equal( "third", queue.Dequeue( 5000 ) );
	}

	[Fact]
	public void SettingsBucketRaisesAnEventForEachChange()
	{
		// A unique key keeps other bucket entries from triggering the handler.
		var key = "test-" + Guid.NewGuid();
		var seen = new List<string>();
		SettingsBucketChangedHandler handler = ( s, e ) => { if( e.Key == key ) seen.Add( e.ActionType.ToString() ); };
		SettingsBucket.DataBucket.SettingsBucketChanged += handler;
		try
		{
			CommonFunctions.SetObjectIntoSettingsBucket( key, 1 );
			// Setting an existing key again raises a change event rather than another add.
			CommonFunctions.SetObjectIntoSettingsBucket( key, 2 );
			Assert.Equal( 2, CommonFunctions.GetObjectFromSettingsBucket<int>( key ) );
			Assert.True( SettingsBucket.DataBucket.Remove( key ) );
			// A missing key gives null from the indexer and 0, the default int, from the typed
			// getter.
			Assert.Null( SettingsBucket.DataBucket[key] );
			Assert.Equal( 0, CommonFunctions.GetObjectFromSettingsBucket<int>( key ) );
		}
		finally
		{
			SettingsBucket.DataBucket.SettingsBucketChanged -= handler;
		}

		Assert.Equal( new[] { "add", "change", "remove" }, seen );
	}

	[Fact]
	public void MessageChannelsReachTheirSubscribers()
	{
		var messages = new List<InfoMessageEventArgs>();
		// The filter on sender keeps messages from other code out of the list.
		InfoMessageEventHandler info = ( s, e ) => { if( s == this ) messages.Add( e ); };
		// The handler adds one collection holding one command, which the later Single().Single()
		// expects.
		ExtendCommandEventHandler extend = ( s, e ) => e.AddCommands( new Collection<object> { "Bookmark" } );
		OpenDocumentEventArgs opened = null;
		OpenDocumentEventHandler open = ( s, e ) => opened = e;
		SearchResultsEventArgs results = null;
		SearchResultsEventHandler search = ( s, e ) => results = e;
		MessengerInfoMessage.GlobalInfoMessage += info;
		MessengerExtendCommand.Results += extend;
		MessengerOpenDocument.OpenDocument += open;
		MessengerSearchResults.Results += search;
		try
		{
			MessengerInfoMessage.SendMessage( this, "loaded" );
			MessengerInfoMessage.SendExceptionMessage( this, "failed", new InvalidOperationException( "boom" ) );
			var extendArgs = new ExtendCommandEventArgs( "John 3:16", "KJV", "text", DocumentType.Bible, "en", null, CommandToExtendType.Menu );
			MessengerExtendCommand.SendExtendCommand( "test", extendArgs );
			// The full constructor names a WPF image type that CoreCLR can't load, so the plain one is used.
			var openArgs = new OpenDocumentEventArgs();
			MessengerOpenDocument.Open( this, openArgs );
			MessengerSearchResults.SendSearchResults( this, new SearchResult(), 1, "love", null );

			Assert.Equal( MessageType.info, messages[0].MessageType );
			Assert.Equal( "loaded", messages[0].Message );
			Assert.Equal( MessageType.error, messages[1].MessageType );
			// The exception's own message is expected inside the text sent.
			Assert.Contains( "boom", messages[1].Message );
			Assert.Equal( "Bookmark", extendArgs.ExtensionCommands.Single().Single() );
			Assert.Same( openArgs, opened );
			Assert.Equal( "love", results.Phrase );
			Assert.Empty( results.SearchResults.SearchResults );
		}
		finally
		{
			MessengerInfoMessage.GlobalInfoMessage -= info;
			MessengerExtendCommand.Results -= extend;
			MessengerOpenDocument.OpenDocument -= open;
			MessengerSearchResults.Results -= search;
		}
	}
}
