namespace Bible.Module.Common.Plugin.Configuration
{
  using System.Windows.Media;

  /// <summary>
  /// Configuration page
  /// </summary>
  public interface IConfigurationPage
  {
    /// <summary>
    /// Gets the configuration title.
    /// </summary>
    /// <value>The configuration title.</value>
    string ConfigurationTitle { get; }

    /// <summary>
    /// Gets the name of the shortcut button.
    /// </summary>
    /// <value>The name of the shortcut button.</value>
    string ShortcutButtonName { get; }

    /// <summary>
    /// Gets the help information.
    /// </summary>
    /// <value>The help information.</value>
    string HelpInformation { get; }

    /// <summary>
    /// Gets the help image.
    /// </summary>
    /// <value>The help image.</value>
    ImageSource HelpImage { get; }

    /// <summary>
    /// Configurations the cancelled.
    /// </summary>
    void ConfigurationCancelled();

    /// <summary>
    /// Configurations the accepted.
    /// </summary>
    void ConfigurationAccept();

    /// <summary>
    /// Applies the configuration.
    /// </summary>
    void ConfigurationApply();
  }
}
