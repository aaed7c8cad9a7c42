/*
 * Builds a small tree of folders and files for the Images and Multimedia components. It writes
 * each tree as a collection of base items to XML in a fresh temporary folder and reads it back. It
 * then checks that the subtypes, the fields and the child order survive the round trip. A third
 * test drives an MP3Player that has nothing loaded. It listens to both the player's own events and
 * the global message channel, and it removes the global handler in a finally block because that
 * channel outlives the test.
 */
using System.Collections.ObjectModel;
using Bible.Common.Actions;
using Bible.Common.XML;
using Xunit;
using Images = Component.Images.Objects;
using Media = Component.Multimedia.Objects;

namespace Bible.Tests;

/// <summary>Jobs of 024 Component.Images and 026 Component.Multimedia that run without WPF.</summary>
public class MediaTests
{
	[Fact]
	public void ImagesLayoutIsWrittenToAFolderWithoutOneAndReadBackSortedFoldersFirst()
	{
		// Each test gets its own new folder, which is deleted when the using scope ends, so the
		// layout file is known to be absent before it is written.
		using var folder = new TempFolder();
		var layout = folder.File( "Default.mgmp" );
		var israel = new Images.Group { ItemType = Images.ItemType.Folder, Name = "Israel", IsExpanded = true };
		israel.ChildGroups.Add( new Images.SourceFile { ItemType = Images.ItemType.Map, Name = "Jerusalem", Description = "Old city", FileLocation = @"Images\Maps\Israel\Israel000001.jpg" } );
		israel.ChildGroups.Add( new Images.Group { ItemType = Images.ItemType.Folder, Name = "Galilee" } );
		var maps = new Images.Group { ItemType = Images.ItemType.Folder, Name = "Maps" };
		maps.ChildGroups.Add( israel );
		Assert.False( File.Exists( layout ) );

		// As ImagesManagerPanel.SaveConfiguration writes it and GetImagesFiles reads it.
		Serialization.XmlSerialize( new Collection<Images.BaseFileItem> { maps }, layout );
		var read = Serialization.XmlDeserialize<Collection<Images.BaseFileItem>>( layout );

		// The collection is declared as BaseFileItem, so the XML must record each item's runtime
		// type. The xsi:type attribute is what lets the read-back item be checked as a Group on
		// the next line.
		Assert.Contains( "xsi:type=\"Group\"", File.ReadAllText( layout ) );
		var readMaps = Assert.IsType<Images.Group>( Assert.Single( read ) );
		Assert.Equal( "Maps", readMaps.Name );
		var readIsrael = Assert.IsType<Images.Group>( Assert.Single( readMaps.ChildGroups ) );
		Assert.True( readIsrael.IsExpanded );
		// ChildGroups keeps insertion order, with the Jerusalem file first.
		// ReadOnlySortedChildItems is expected to give the Galilee folder first.
		Assert.Equal( new[] { "Jerusalem", "Galilee" }, readIsrael.ChildGroups.Select( i => i.Name ) );
		Assert.Equal( new[] { "Galilee", "Jerusalem" }, readIsrael.ReadOnlySortedChildItems.Select( i => i.Name ) );
		var file = Assert.IsType<Images.SourceFile>( readIsrael.ChildGroups[0] );
		Assert.Equal( Images.ItemType.Map, file.ItemType );
		Assert.Equal( "Old city", file.Description );
		Assert.Equal( @"Images\Maps\Israel\Israel000001.jpg", file.FileLocation );
	}

	[Fact]
	public void MultimediaLayoutIsWrittenToAFolderWithoutOneAndReadBackSortedFoldersFirst()
	{
		using var folder = new TempFolder();
		var layout = folder.File( "Default.mdia" );
		var psalms = new Media.Group { ItemType = Media.ItemType.Folder, Name = "Psalms" };
		psalms.ChildGroups.Add( new Media.SourceFile { ItemType = Media.ItemType.Music, Name = "Psalm 23", Description = "Choir", FileLocation = @"Multimedia\Psalms\Psalms000001.mp3" } );
		psalms.ChildGroups.Add( new Media.Group { ItemType = Media.ItemType.Folder, Name = "Choir" } );
		Assert.False( File.Exists( layout ) );

		// As MultimediaManagerPanel.SaveConfiguration writes it and GetMultimediaFiles reads it.
		Serialization.XmlSerialize( new Collection<Media.BaseFileItem> { psalms }, layout );
		var read = Serialization.XmlDeserialize<Collection<Media.BaseFileItem>>( layout );

		var readPsalms = Assert.IsType<Media.Group>( Assert.Single( read ) );
		Assert.Equal( "Psalms", readPsalms.Name );
		Assert.Equal( new[] { "Choir", "Psalm 23" }, readPsalms.ReadOnlySortedChildItems.Select( i => i.Name ) );
		var file = Assert.IsType<Media.SourceFile>( readPsalms.ChildGroups[0] );
		Assert.Equal( Media.ItemType.Music, file.ItemType );
		Assert.Equal( "Choir", file.Description );
		Assert.Equal( @"Multimedia\Psalms\Psalms000001.mp3", file.FileLocation );
	}

	[Fact]
	public void PlayerWithNothingOpenIgnoresCommandsAndReportsAFileItCannotOpen()
	{
		var player = new Media.MP3Player();
		var events = new List<string>();
		player.OpenFile += ( s, e ) => events.Add( "open" );
		player.PlayFile += ( s, e ) => events.Add( "play" );
		player.PauseFile += ( s, e ) => events.Add( "pause" );
		player.StopFile += ( s, e ) => events.Add( "stop" );
		var errors = new List<InfoMessageEventArgs>();
		// Only messages sent by this player instance count, since other tests may publish on the
		// same global channel at the same time.
		InfoMessageEventHandler info = ( s, e ) => { if( s == player ) errors.Add( e ); };
		MessengerInfoMessage.GlobalInfoMessage += info;
		try
		{
			// The panel seeks to 0 from its StopFile/OpenFile handlers and stops at close.
			player.Stop();
			player.Seek( 0 );
			player.Pause();
			// The random suffix makes sure no such file exists, so the open has to fail.
			player.Open( @"Multimedia\missing-" + Guid.NewGuid().ToString( "N" ) + ".mp3" );
			player.Play();
			player.Pause();
			player.Seek( 1000 );
			player.Stop();
		}
		finally
		{
			MessengerInfoMessage.GlobalInfoMessage -= info;
		}

		// No command raised an event, and the failed open produced exactly one error message.
		// Length and position stay at zero because no file was ever loaded.
		Assert.Empty( events );
		Assert.Equal( MessageType.error, Assert.Single( errors ).MessageType );
		Assert.Equal( 0UL, player.AudioLength );
		Assert.Equal( 0UL, player.CurrentPosition );
	}
}
