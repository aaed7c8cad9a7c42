using System.Runtime.CompilerServices;

namespace Bible.Tests;

/// <summary>
/// Points the user's settings folder (LocalApplicationData, cached by GetUserLocalSettingsFolder on its first
/// call) at a temporary folder before any test runs, so the bookmark and user-comment databases of the tests
/// never touch the real user's folder. The folder is deleted when the test process ends.
/// </summary>
static class SettingsFolder
{
	static TempFolder _folder;

	[ModuleInitializer]
	internal static void UseTemporaryFolder()
	{
		_folder = new TempFolder();
		Environment.SetEnvironmentVariable( "XDG_DATA_HOME", _folder.Path );
		AppDomain.CurrentDomain.ProcessExit += ( s, e ) => _folder.Dispose();
	}
}
