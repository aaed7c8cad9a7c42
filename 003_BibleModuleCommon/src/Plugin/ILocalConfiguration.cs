namespace Bible.Module.Common.Plugin
{
  /// <summary>
  /// Used in any command group that supports configuration. Sets the configuration information.
  /// </summary>
  public interface ILocalConfiguration
  {
    /// <summary>
    /// Gets or sets the local configuration.
    /// </summary>
    /// <value>The local configuration.</value>
    Configuration.LocalConfigurationDefinition LocalConfiguration { get; set; }
  }
}
