namespace Bible.Module.Common.Plugin.Configuration
{
  using System.Collections.ObjectModel;
  using System.Windows.Controls;

  /// <summary>
  /// Which group of controls a local configuration applies to.
  /// </summary>
  public enum ConfigurationForType
  {
    /// <summary>
    /// Refers to the Configuration in the same command strip group
    /// </summary>
    CurrentCommandGroup,

    /// <summary>
    /// Refers to the current Configuration in the search controls
    /// </summary>
    SearchGroup,

    /// <summary>
    /// Refers to the current Configuration in the Font controls
    /// </summary>
    FontGroup,

    /// <summary>
    /// Refers to the current Configuration in Paragraph controls
    /// </summary>
    ParagraphGroup,

    /// <summary>
    /// Refers to the current Configuration in the Clipboard Controls
    /// </summary>
    ClipboardGroup
  }

  /// <summary>
  /// Settings dialog attached to a configuration command strip: its pages, help and size.
  /// DesiredHeight and DesiredWidth left null mean no size was requested.
  /// </summary>
  public class LocalConfigurationDefinition
  {
    /// <summary>
    /// Gets or sets the configuration pages.
    /// </summary>
    /// <value>The configuration pages.</value>
    public Collection<IConfigurationPage> ConfigurationPages { get; set; }

    /// <summary>
    /// Gets or sets the help image.
    /// </summary>
    /// <value>The help image.</value>
    public Image HelpImage { get; set; }

    /// <summary>
    /// Gets or sets the help title.
    /// </summary>
    /// <value>The help title.</value>
    public string HelpTitle { get; set; }

    /// <summary>
    /// Gets or sets the help text.
    /// </summary>
    /// <value>The help text.</value>
    public string HelpText { get; set; }

    /// <summary>
    /// Gets or sets the dialog title.
    /// </summary>
    /// <value>The dialog title.</value>
    public string DialogTitle { get; set; }

    /// <summary>
    /// Gets or sets the height of the desired.
    /// </summary>
    /// <value>The height of the desired.</value>
    public double? DesiredHeight { get; set; }

    /// <summary>
    /// Gets or sets the width of the desired.
    /// </summary>
    /// <value>The width of the desired.</value>
    public double? DesiredWidth { get; set; }

    /// <summary>
    /// Gets or sets the configuration for group.
    /// </summary>
    /// <value>The configuration for group.</value>
    public ConfigurationForType ConfigurationFor { get; set; }
  }
}
