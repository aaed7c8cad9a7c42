namespace Bible.Module.Common.Plugin.CommonCommands
{
  using System;

  /// <summary>
  /// A command supported by the specified tool. Actually the commands supported are <see cref="CommandType.NewDocument"/>, <see cref="CommandType.Save"/>, <see cref="CommandType.SaveAs"/>, <see cref="CommandType.Print"/> and <see cref="CommandType.PrintPreview"/>
  /// </summary>
  public class SupportedCommand
  {
    /// <summary>
    /// Gets or sets the supported command type.
    /// </summary>
    /// <value>The command.</value>
    public CommandType SupportedCommandType { get; set; }

    /// <summary>
    /// Gets or sets the query enable command.
    /// This function could be called from the host to enable or disable visually a CommandToolItem.
    /// </summary>
    /// <value>The query enable command.</value>
    public EnableCommandDelegate QueryEnableCommmand { get; set; }

    /// <summary>
    /// Gets or sets the execute command. This function would be call from the host to execute a currently called command.
    /// </summary>
    /// <value>The execute command.</value>
    public ExecuteCommandDelegate ExecuteCommand { get; set; }

    /// <summary>
    /// Delegate of the event of when a CommandToolItem should be enabled or disabled in a visual state.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>Whether or not the CommandToolItem should be visually enabled</returns>
    public delegate bool EnableCommandDelegate(CommandType type);

    /// <summary>
    /// Delegate of the event of when a CommandToolItem is going to be executed.
    /// </summary>
    /// <returns>The contents to be handled by the host and optionally the host can pass the execution to the control.</returns>
    public delegate ExecuteCommandResponse ExecuteCommandDelegate();
  }
}
