/*
 * Exposes a plugin's command strips, each holding groups of tool items.
 */
namespace Bible.Module.Common.Plugin
{
  using System.Collections.ObjectModel;
  using Bible.Module.Common.Plugin.Commands;

  public interface IToolCommands
  {
    Collection<CommandStrip> ToolStrips { get; }
  }
}
