namespace Bible.Module.Common.Plugin.Commands
{
  using System.Collections.ObjectModel;

  /// <summary>
  /// Toolbar area a command strip belongs to; NotDefined is the default set by CommandStrip.
  /// </summary>
  public enum ToolGroupType
  {
    NotDefined,
    Home,
    View,
    Tools,
    Window,
    Books,
    Bible,
    Multimedia,
    Custom
  }

  /// <summary>
  /// Contains information of a complete commond strip to display on the user surface
  /// </summary>
  public class CommandStrip : ILocalConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandStrip"/> class.
    /// </summary>
    public CommandStrip()
    {
      // Width starts as NaN to mean not defined. ToolGroups is left null until the module sets it.
      this.ToolGroupType = ToolGroupType.NotDefined;
      this.Width = double.NaN;
    }

    /// <summary>
    /// Gets or sets the name of the strip.
    /// </summary>
    /// <value>The name of the strip.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the position row (not implemented).
    /// </summary>
    /// <value>The position row.</value>
    public int LocationDesiredRow { get; set; }

    /// <summary>
    /// Gets or sets the location sequence in the desired row (not implemented).
    /// </summary>
    /// <value>The position sequence.</value>
    public int LocationDesiredSequence { get; set; }

    /// <summary>
    /// Gets or sets the tool groups contained by that command strip .
    /// </summary>
    /// <value>The tool groups.</value>
    public Collection<ToolGroup> ToolGroups { get; set; }

    /// <summary>
    /// Gets or sets the width the command strip uses.
    /// Optional if not defined will be NaN
    /// </summary>
    /// <value>The width.</value>
    public double Width { get; set; }

    /// <summary>
    /// Gets or sets the ToolGroup type.
    /// </summary>
    /// <value>The type of the tool group.</value>
    public ToolGroupType ToolGroupType { get; set; }

    /// <summary>
    /// Gets or sets the optional local configuration.
    /// Only set it when the current command strip is a configuration strip
    /// </summary>
    /// <value>The local configuration.</value>
    public Configuration.LocalConfigurationDefinition LocalConfiguration { get; set; }
  }
}
