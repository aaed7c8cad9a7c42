namespace Bible.Module.Common.Plugin
{
  using System.Windows;

  /// <summary>
  /// Data containing the Initialization information passed to the IPluginModule implementation at the beginning of the execution of the software, when the modules are loaded.
  /// </summary>
  public class PluginInitData
  {
    /// <summary>
    /// Gets or sets the main application executing this instance.
    /// </summary>
    /// <value>The main application.</value>
    public Window MainApplication { get; set; }
  }
}
