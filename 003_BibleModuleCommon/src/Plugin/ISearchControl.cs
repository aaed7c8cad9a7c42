/*
 * Lets a plugin expose its search panel as a BaseSearchControl.
 */
namespace Bible.Module.Common.Plugin
{
  using Bible.Module.Common.Controls;

  public interface ISearchControl
  {
    BaseSearchControl SearchControl { get; }
  }
}
