using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Bible.Common;
using Bible.Common.XML;
using Component.ResourceUpdates.Controls;
using Component.ResourceUpdates.Data;
using Source.BookData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Job of 028 Component.ResourceUpdates: check for updates at the address of its settings file, download the
/// chosen item and install it through its resource handler (038's, into the Books folder of the program folder).
/// </summary>
[Collection( "Books folder" )]
public class ResourceUpdatesTests
{
	static readonly string BooksFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Books" );

	/// <summary>Serves the files of one folder under http://127.0.0.1:port/updates/, with Content-Length.</summary>
	sealed class FileServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();

		public FileServer( string folder )
		{
			var probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			BaseAddress = "http://127.0.0.1:" + port + "/updates";
			_listener.Prefixes.Add( BaseAddress + "/" );
			_listener.Start();
			Task.Run( async () =>
			{
				while( true )
				{
					HttpListenerContext context;
					try { context = await _listener.GetContextAsync(); } catch( Exception ) { return; }
					var file = Path.Combine( folder, Path.GetFileName( context.Request.Url.AbsolutePath ) );
					if( File.Exists( file ) )
					{
						var bytes = File.ReadAllBytes( file );
						context.Response.ContentLength64 = bytes.Length;
						context.Response.OutputStream.Write( bytes );
					}
					else
					{
						context.Response.StatusCode = 404;
					}
					context.Response.Close();
				}
			} );
		}

		public string BaseAddress { get; }

		public void Dispose() => _listener.Close();
	}

	/// <summary>Downloads as the panel does: one DownloadManager carrying its item, completion awaited.</summary>
	static void Download( string address, string destination, UpdateItem item )
	{
		using var manager = new DownloadManager { DownloadFor = item };
		var done = new TaskCompletionSource<(object Sender, AsyncCompletedEventArgs Args)>();
		manager.DownloadFileCompleted += ( s, e ) => done.TrySetResult( (s, e) );
		// Off the test's synchronization context, so the completion is not queued behind a blocked thread.
		Task.Run( () => manager.DownloadFileAsync( new Uri( address ), destination ) ).Wait();
		Assert.True( done.Task.Wait( TimeSpan.FromSeconds( 30 ) ) );
		Assert.Null( done.Task.Result.Args.Error );
		Assert.Same( item, ( (DownloadManager)done.Task.Result.Sender ).DownloadFor );
	}

	static UpdateDefinitionReader Check( UpdatesConfiguration configuration, string upgrades )
	{
		var reader = new UpdateDefinitionReader( new ObservableCollection<UpdateItem>(), upgrades ) { ResourceUpdateConfiguration = configuration };
		reader.GetSystemResourceHandlers();
		var definition = Path.Combine( upgrades, "Update.xml" );
		Download( configuration.UpdateProviderLocation + "/Update.xml", definition, null );
		reader.RunUpdateCheck( definition );
		return reader;
	}

	[Fact]
	public void UpdatesAreListedFromTheConfiguredAddressDownloadedAndInstalledThroughTheirHandler()
	{
		var culture = CultureInfo.CurrentUICulture;
		using var folder = new TempFolder();
		var served = Directory.CreateDirectory( folder.File( "served" ) ).FullName;
		var upgrades = Directory.CreateDirectory( folder.File( "Upgrades" ) ).FullName;
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo( "en-US" );
			File.Copy( Path.Combine( AppContext.BaseDirectory, "Data", "Updates", "Update.xml" ), Path.Combine( served, "Update.xml" ) );
			var book = new BookInfo { Code = "BDUPD", Title = "Update test", Language = "en" };
			BookInfo.DeleteSourceFile( "BDUPD" );
			book.SaveBookInfo();
			var chapter = new BookChapter { Title = "Chapter" };
			book.Chapters.Add( chapter );
			chapter.TextItems.Add( new ChapterText { Text = "text", Type = BookTextType.ParagraphText } );
			chapter.SaveChapterInformation();
			using( var zip = ZipFile.Open( Path.Combine( served, "bdupd.zip" ), ZipArchiveMode.Create ) )
			{
				zip.CreateEntryFromFile( book.SourcePath, "BDUPD.bk" );
			}
			BookInfo.DeleteSourceFile( book.SourcePath );

			using var server = new FileServer( served );
			// The shipped settings file names no real server; the test's copy names the listener.
			var configuration = Serialization.XmlDeserialize<UpdatesConfiguration>( Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Component.ResourceUpdates.xml" ) );
			Assert.DoesNotContain( "example", configuration.UpdateProviderLocation );
			configuration.UpdateProviderLocation = server.BaseAddress;
			var settings = folder.File( "Component.ResourceUpdates.xml" );
			Serialization.XmlSerialize( configuration, settings );

			var reader = Check( Serialization.XmlDeserialize<UpdatesConfiguration>( settings ), upgrades );
			var module = reader.UpdateItems.Single( i => i.PackageContent == "Component.ResourceUpdates.dll" );
			Assert.Equal( ("Program", "Resource updates panel", "unpack"), (module.GroupName, module.Description, module.Action) );
			Assert.Equal( typeof( UpdateDefinitionReader ).Assembly.GetName().Version, module.OldVersion );
			Assert.Null( module.InstallationHandler );
			var item = reader.UpdateItems.Single( i => i.PackageContent == "BDUPD.bk" );
			Assert.Equal( ("Books", "BDUPD", new Version( 1, 0, 0, 0 ), UpdateStatus.CanBeUpdated), (item.GroupName, item.Description, item.Version, item.ItemUpdateStatus) );
			Assert.Equal( (server.BaseAddress + "/bdupd.zip", Path.Combine( upgrades, "bdupd.zip" )), (item.SourceLocation, item.DestinationLocation) );
			Assert.IsType<ResourceUpdateHandler>( item.InstallationHandler );

			Download( item.SourceLocation, item.DestinationLocation, item );
			item.InstallationHandler.ApplyNewResource( item.DestinationLocation );
			Assert.Equal( "text", new BookLocation( "BDUPD|0|0" ).GetBookChapter().TextItems[0].Text );
			Assert.Equal( UpdateStatus.NoUpdateRequired, Check( configuration, upgrades ).UpdateItems.Single( i => i.PackageContent == "BDUPD.bk" ).ItemUpdateStatus );

			// What the panel records at exit is read back at the next start: the item shows as applied.
			configuration.InstalledUpdates.Add( new InstalledUpdaate { Name = item.PackageContent, UpdatedVersion = item.Version } );
			Serialization.XmlSerialize( configuration, settings );
			var again = Check( Serialization.XmlDeserialize<UpdatesConfiguration>( settings ), upgrades ).UpdateItems.Single( i => i.PackageContent == "BDUPD.bk" );
			Assert.Equal( UpdateStatus.AlreadyUpdated, again.ItemUpdateStatus );
			Assert.NotNull( again.UpdatedDate );
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
			BookInfo.DeleteSourceFile( Path.Combine( BooksFolder, "BDUPD.bk" ) );
			try { Directory.Delete( BooksFolder ); } catch( IOException ) { }
		}
	}
}
