/*
 * Puts a text file with a library file name into an empty folder and asks PluginLoader for plugin
 * collections, once with a plugin type and once with null. Both calls are expected to return
 * nothing, and exactly one loader message naming that folder is expected across the two calls.
 */
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Xunit;

namespace Bible.Tests;

/// <summary>Jobs of 003 Bible.Module.Common.</summary>
public class ModuleCommonTests
{
	[Fact]
	public void PluginLoaderReportsAFileThatIsNotAnAssembly()
	{
		using var folder = new TempFolder();
		File.WriteAllText( folder.File( "sqlite3.dll" ), "not an assembly" );
		var messages = new List<object>();
		// Other test classes send messages at the same time: only the loader's count.
		InfoMessageEventHandler handler = ( s, e ) => { if( "Plugin loader".Equals( s ) && e.Message.Contains( folder.Path ) ) messages.Add( s ); };
		MessengerInfoMessage.GlobalInfoMessage += handler;
		try
		{
			Assert.Empty( PluginLoader.GetOrderedPluginCollections( typeof( IPluginModule ), folder.Path ) );
			Assert.Empty( PluginLoader.GetOrderedPluginCollections( null, folder.Path ) );
		}
		finally
		{
			MessengerInfoMessage.GlobalInfoMessage -= handler;
		}

		Assert.Equal( new object[] { "Plugin loader" }, messages );
		// A folder that does not exist is not treated as empty: the call throws instead of
		// returning an empty result.
		Assert.Throws<DirectoryNotFoundException>( () => PluginLoader.GetOrderedPluginCollections( typeof( IPluginModule ), folder.File( "missing" ) ) );
	}
}
