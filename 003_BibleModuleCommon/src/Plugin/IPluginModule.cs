namespace Bible.Module.Common.Plugin
{
  /// <summary>
  /// Describes the base interface every module should inherit and fill to be able to get any editor controls inside the host software.
  /// </summary>
  public interface IPluginModule : IPluginInfo
  {
    /// <summary>
    /// Initializes the plugin.
    /// </summary>
    /// <param name="initData">The initialization data, holding the main application window.</param>
    void Initialize(PluginInitData initData);

    /// <summary>
    /// Allows the module to do some action after the initialization of the main application when the Initialize method is not called.
    /// </summary>
    void Initialized();

    /// <summary>
    /// Closings this instance.
    /// </summary>
    void Closing();
  }
}
