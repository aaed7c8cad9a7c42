namespace Bible.Module.Common.Plugin
{
  using System;
  using System.Windows.Controls;

  /// <summary>
  /// Asks the host to show or hide a panel. The six-argument constructor makes the panel not
  /// closable.
  /// </summary>
  public class PanelCreationEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PanelCreationEventArgs"/> class.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
    /// <param name="header">The header.</param>
    /// <param name="image">The image.</param>
    /// <param name="initialDockPosition">Type of the allow dock.</param>
    /// <param name="uniqueName">Name of the unique.</param>
    public PanelCreationEventArgs(Control control, bool makeVisible, string header, Image image, AllowDockType initialDockPosition, string uniqueName)
    {
      this.Control = control;
      this.MakeVisible = makeVisible;
      this.Header = header;
      this.Image = image;
      this.InitialDockPosition = initialDockPosition;
      this.UniqueName = uniqueName;
      this.CanBeClosed = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PanelCreationEventArgs"/> class.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
    /// <param name="header">The header.</param>
    /// <param name="image">The image.</param>
    /// <param name="initialDockPosition">Initial type of the dock.</param>
    /// <param name="uniqueName">Name of the unique.</param>
    /// <param name="canBeClosed">if set to <c>true</c> [can be closed].</param>
    public PanelCreationEventArgs(Control control, bool makeVisible, string header, Image image, AllowDockType initialDockPosition, string uniqueName, bool canBeClosed)
    {
      this.Control = control;
      this.MakeVisible = makeVisible;
      this.Header = header;
      this.Image = image;
      this.InitialDockPosition = initialDockPosition;
      this.UniqueName = uniqueName;
      this.CanBeClosed = canBeClosed;
    }

    /// <summary>
    /// Gets the control.
    /// </summary>
    /// <value>The control.</value>
    public Control Control { get; private set; }

    /// <summary>
    /// Gets a value indicating whether make this panel Visible.
    /// </summary>
    /// <value><c>true</c> if [make visible]; otherwise, <c>false</c>.</value>
    public bool MakeVisible { get; private set; }

    /// <summary>
    /// Gets the header.
    /// </summary>
    /// <value>The header.</value>
    public string Header { get; private set; }

    /// <summary>
    /// Gets the image.
    /// </summary>
    /// <value>The image.</value>
    public Image Image { get; private set; }

    /// <summary>
    /// Gets the name of the unique.
    /// </summary>
    /// <value>The name of the unique.</value>
    public string UniqueName { get; private set; }

    /// <summary>
    /// Gets the type of the allow dock.
    /// </summary>
    /// <value>The type of the allow dock.</value>
    public AllowDockType InitialDockPosition { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance can be closed.
    /// </summary>
    /// <value><c>true</c> if this instance can be closed; otherwise, <c>false</c>.</value>
    public bool CanBeClosed { get; private set; }
  }
}
