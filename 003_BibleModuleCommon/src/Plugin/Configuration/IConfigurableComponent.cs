namespace Bible.Module.Common.Plugin.Configuration
{
  using System.Collections.ObjectModel;
  
  /// <summary>
  /// Configurable dialog interface
  /// </summary>
  public interface IConfigurableComponent
  {
    /// <summary>
    /// Gets the configuration pages.
    /// </summary>
    /// <value>The configuration pages.</value>
    Collection<IConfigurationPage> ConfigurationPages { get; }
  }
}
