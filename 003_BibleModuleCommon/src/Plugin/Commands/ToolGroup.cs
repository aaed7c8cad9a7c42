namespace Bible.Module.Common.Plugin.Commands
{
  using System.Collections.ObjectModel;
  using System.Windows.Controls;

  /// <summary>
  /// Named group of tool items inside a command strip, laid out horizontally unless told otherwise.
  /// </summary>
  public class ToolGroup
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ToolGroup"/> class.
    /// </summary>
    public ToolGroup()
    {
      // NaN marks the width as not set. ToolItems stays null until assigned.
      this.Width = double.NaN;
      this.ToolsOrientation = Orientation.Horizontal;
    }

    /// <summary>
    /// Gets or sets the name of the group.
    /// </summary>
    /// <value>The name of the group.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the orientation of the toolbar.
    /// </summary>
    /// <value>The orientation.</value>
    public Orientation ToolsOrientation { get; set; }

    /// <summary>
    /// Gets or sets the width the tool group should use (optional).
    /// </summary>
    /// <value>The width.</value>
    public double Width { get; set; }

    /// <summary>
    /// Gets or sets the tool items.
    /// </summary>
    /// <value>The tool items.</value>
    public Collection<CommandToolItem> ToolItems { get; set; }
  }
}
