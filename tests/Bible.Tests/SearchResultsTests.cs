/*
 * Reaches the non-public Configuration.WriteConfiguration (an instance method) and
 * ReadConfiguration (a static method) through reflection. It checks that a written configuration
 * is read back unchanged. It also checks that a missing or unparsable file, or a folder that
 * cannot be written to, gives a default configuration or a false result together with one error
 * message each. The owner argument is the sender of those messages, which lets the handler pick
 * out only this test's errors.
 */
using System.Reflection;
using Bible.Common.Actions;
using Component.SearchResults.Data;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// Job of 029 Component.SearchResults: the number of result panels chosen on its configuration page is written
/// at exit and read at the next start (Configuration.WriteConfiguration / ReadConfiguration, internal).
/// </summary>
public class SearchResultsTests
{
	static bool Write( Configuration config, string file, object owner ) =>
		(bool)typeof( Configuration ).GetMethod( "WriteConfiguration", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( config, new[] { file, owner } );

	/// <summary>
	/// The target is null because the method is static, and the result is cast to Configuration.
	/// </summary>
	static Configuration Read( string file, object owner ) =>
		(Configuration)typeof( Configuration ).GetMethod( "ReadConfiguration", BindingFlags.Static | BindingFlags.NonPublic ).Invoke( null, new[] { file, owner } );

	[Fact]
	public void PanelCountIsReadBackAsWritten()
	{
		using var folder = new TempFolder();
		var file = folder.File( "Component.SearchResults.xml" );

		// ShowGroups is set to false so that the read-back value differs from the default of true
		// checked below.
		Assert.True( Write( new Configuration { PanelCount = 3, ShowGroups = false }, file, this ) );
		var read = Read( file, this );

		Assert.Equal( 3, read.PanelCount );
		Assert.False( read.ShowGroups );
	}

	[Fact]
	public void MissingOrBrokenFileGivesOnePanelAndAnErrorMessage()
	{
		using var folder = new TempFolder();
		var errors = new List<InfoMessageEventArgs>();
		InfoMessageEventHandler info = ( s, e ) => { if( s == this ) errors.Add( e ); };
		MessengerInfoMessage.GlobalInfoMessage += info;
		try
		{
			var missing = Read( folder.File( "missing.xml" ), this );
			// The value "many" cannot be parsed as the panel count, so this read has to fall back
			// to the defaults.
			File.WriteAllText( folder.File( "broken.xml" ), "<Configuration><PanelCount>many</PanelCount></Configuration>" );
			var broken = Read( folder.File( "broken.xml" ), this );
			// The no-folder directory is never created, so the write cannot succeed and returns
			// false.
			bool written = Write( new Configuration(), Path.Combine( folder.Path, "no-folder", "c.xml" ), this );

			Assert.All( new[] { missing, broken }, c => { Assert.Equal( 1, c.PanelCount ); Assert.True( c.ShowGroups ); } );
			Assert.False( written );
			// There are three failures (missing file, broken file, failed write), and each one
			// gives exactly one error.
			Assert.Equal( 3, errors.Count );
			Assert.All( errors, e => Assert.Equal( MessageType.error, e.MessageType ) );
		}
		finally
		{
			MessengerInfoMessage.GlobalInfoMessage -= info;
		}
	}
}
