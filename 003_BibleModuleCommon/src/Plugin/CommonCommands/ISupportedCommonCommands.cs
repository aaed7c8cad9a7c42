namespace Bible.Module.Common.Plugin.CommonCommands
{
  using System.Collections.ObjectModel;

  /// <summary>
  /// Common document commands a module may declare support for through SupportedCommand.
  /// </summary>
  public enum CommandType
  {
    NewDocument,
    Save,
    SaveAs,
    Print,
    PrintPreview
  }

  /// <summary>
  /// Kind of content in an ExecuteCommandResponse; None means no content for the host to handle.
  /// </summary>
  public enum ContentType
  {
    None,
    RtfControl,
    Rtf
  }

  /// <summary>
  /// A control based in IPluginInfo that provides supports to commands based in a common commands definition.
  /// <example>
  /// This sample shows how to use it in your component
  /// <code>
  /// public Collection{SupportedCommand} CommonCommands
  /// {
  /// get
  /// {
  /// Collection{SupportedCommand} supportedCommands =
  /// new Collection{SupportedCommand}();
  /// 
  /// supportedCommands.Add(new SupportedCommand()
  /// {
  /// SupportedCommandType = CommandType.Save,
  /// QueryEnableCommmand = delegate(CommandType type) { return hasContent; }
  /// });
  ///
  /// supportedCommands.Add(new SupportedCommand()
  /// {
  /// SupportedCommandType = CommandType.Print,
  /// ExecuteCommand = PrintContent,
  /// QueryEnableCommmand = delegate(CommandType type) { if (object.ReferenceEquals(type, CommandType.Print)) { return this.hasContent; } return false; }
  /// });
  ///
  /// return supportedCommands;
  ///}
  /// }
  ///  </code>
  /// </example>
  /// </summary>
  public interface ISupportedCommonCommands
  {
    /// <summary>
    /// Gets the common commands supported by the control.
    /// </summary>
    /// <value>The common commands.</value>
    Collection<SupportedCommand> CommonCommands { get; }
  }
}
