namespace Bible.Module.Common.Plugin
{
  using System.Collections.Generic;

  /// <summary>
  /// A comparer to sort the plugins when they are been loaded.
  /// </summary>
  public class PluginComparer : IComparer<IPluginInfo>
  {
    /// <summary>
    /// Compares the specified x.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <returns></returns>
    public int Compare(IPluginInfo x, IPluginInfo y)
    {
      // Sorts by LoadSequence ascending. The subtraction is unchecked by default, so it does not
      // throw here and can wrap for values far apart, for example int.MinValue against 1.
      try
      {
        return x.LoadSequence - y.LoadSequence;
      }
      catch (System.OverflowException)
      {
        return -1;
      }
    }
  }
}
