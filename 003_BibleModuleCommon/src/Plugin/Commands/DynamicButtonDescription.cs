namespace Bible.Module.Common.Plugin.Commands
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Possible layout of the button
  /// </summary>
  public enum ButtonImagePosition
  {
    Left,
    Top,
    Right,
    Bottom
  }

  /// <summary>
  /// Defines the way the button will show the different elements (image and text)
  /// </summary>
  public enum ButtonPartVisibility
  {
    ImageOnly,
    TextOnly,
    ImageAndText
  }

  /// <summary>
  /// Description from which the host builds a toolbar button, or wraps a control the module made
  /// itself.
  /// </summary>
  public class ToolButtonDefinition
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ToolButtonDefinition"/> class.
    /// </summary>
    public ToolButtonDefinition()
    {
      // NaN means no width was given, so the control takes its minimum width.
      this.Width = double.NaN;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ToolButtonDefinition"/> class.
    /// </summary>
    /// <param name="readyDefinedControl">The ready defined control.</param>
    public ToolButtonDefinition(FrameworkElement readyDefinedControl)
    {
      // This constructor leaves Width at 0, not NaN, so the ready-made control gets a zero width
      // unless Width is set afterwards.
      this.ReadyCreatedControl = readyDefinedControl;
    }

    /// <summary>
    /// Gets or sets the width. Optional.
    /// The width of the command if not set or set as NaN the control will be locate at it's minimum posible width
    /// </summary>
    /// <value>The width.</value>
    public double Width { get; set; }

    /// <summary>
    /// Gets or sets the part visibility.
    /// </summary>
    /// <value>The part visibility.</value>
    public ButtonPartVisibility PartVisibility { get; set; }

    /// <summary>
    /// Gets or sets the image position in relation to the <see cref="Header"/>.
    /// This item will be ignore when the <see cref="PartVisibility"/> is set to TextOnly"/>.
    /// </summary>
    /// <value>The image position.</value>
    public ButtonImagePosition ImagePosition { get; set; }

    /// <summary>
    /// Gets or sets the button image normal (small) size. Optional.
    /// </summary>
    /// <value>The image.</value>
    public Image Image { get; set; }

    /// <summary>
    /// Gets or sets the optional button image big size. Optional.
    /// </summary>
    /// <value>The large image.</value>
    public Image LargeImage { get; set; }

    /// <summary>
    /// Gets or sets the header. Optional.
    /// </summary>
    /// <value>The header.</value>
    public string Header { get; set; }

    /// <summary>
    /// Gets or sets the unique name.
    /// </summary>
    /// <value>The unique name.</value>
    public string UniqueName { get; set; }

    /// <summary>
    /// Gets a value indicating whether the button is toggleable.
    /// </summary>
    /// <value><c>true</c> if this instance is toggleable; otherwise, <c>false</c>.</value>
    public bool IsToggleable { get; set; }

    /// <summary>
    /// Gets or sets the ready created control. Optional.
    /// If this item is set when the host creates the control both IamgeSmall and ImageBig will be ignored. As well the control should tested if is a valid button control.
    /// </summary>
    /// <value>The ready created control.</value>
    public FrameworkElement ReadyCreatedControl { get; private set; }

    /// <summary>
    /// Gets or sets the Click event. Optional.
    /// </summary>
    /// <value>The click event.</value>
    public RoutedEventHandler Click { get; set; }
  }
}
