namespace Bible.Module.Common.Plugin
{
  using System.Collections.ObjectModel;

  /// <summary>
  /// Plugin type that holds a collection of objects (may be)
  /// </summary>
  public interface ISubPluginInfo
  {
    /// <summary>
    /// Further add-ins held by this one.
    /// </summary>
    Collection<IPluginInfo> SubAddins { get; }
  }
}
