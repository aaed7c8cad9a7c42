namespace Bible.Module.Common.Plugin
{
  /// <summary>
  /// Positions where a panel can be docked
  /// </summary>
  public enum AllowDockType
  {
    /// <summary>
    /// Values are distinct bits, so positions can be combined as flags.
    /// </summary>
    Left = 1,
    Right = 2,
    Top = 4,
    Bottom = 8,
    Center = 16
  }
}
