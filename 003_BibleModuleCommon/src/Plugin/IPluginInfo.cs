namespace Bible.Module.Common.Plugin
{
  using System.Windows.Media.Imaging;

  /// <summary>
  /// Gives the basic information of a plugin (as information of editor and description)
  /// </summary>
  public interface IPluginInfo
  {
    /// <summary>
    /// LoadSequence sets load order; lower values load first.
    /// </summary>
    string ModuleName { get; }
    string ModuleVersion { get; }
    string Author { get; }
    string Description { get; }
    BitmapImage ModuleImage { get; }
    BitmapImage ModuleImageBig { get; }
    int LoadSequence { get; }
  }
}
