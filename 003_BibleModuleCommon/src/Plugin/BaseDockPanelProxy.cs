namespace Bible.Module.Common.Plugin
{
  using System;
  using System.Collections.ObjectModel;
  using System.Windows.Controls;
  using Bible.Module.Common.Plugin.Commands;

  /// <summary>
  /// Base panel description
  /// </summary>
  public abstract class BaseDockPanelProxy
  {
    /// <summary>
    /// Gets the current visible document. Normally set as the current instance of the mdi
    /// </summary>
    /// <value>The current document.</value>
    public virtual object CurrentDocument { get { return null; } }

    /// <summary>
    /// Gets the description of the buttons that will load the dock panels searches.
    /// </summary>
    public virtual Collection<CommandToolItem> PanelShowingButtons { get { return null; } }

    /// <summary>
    /// Occurs when [dock panel show hide].
    /// </summary>
    public abstract event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

    /// <summary>
    /// Requests the host must show again all the modules created and set visible on the dock panels part stored in the configuration.
    /// </summary>
    public virtual void RequestShowPanels()
    {
    }

    /// <summary>
    /// Called when the user closes or opens a IDockablePanel.
    /// </summary>
    /// <param name="control">The content.</param>
    /// <param name="panelName">The panel configuration name.</param>
    /// <param name="isVisible">Defines if the panel should be visible.</param>
    public virtual void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
    {
    }

    /// <summary>
    /// Activities called when a document change from visible to invisible and vice-versa
    /// </summary>
    /// <param name="control">The visible control.</param>
    /// <param name="panelName">Name of the panel.</param>
    /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
    /// <param name="isDocumentView">if set to <c>true</c> [is document view].</param>
    public virtual void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView)
    {
    }

    /// <summary>
    /// Activities called when the Active document changes in the mdi system.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="isActive">If the document is activated or deactivated.</param>
    public virtual void ActiveDocumentChange(object document, bool isActive)
    {
    }

    /// <summary>
    /// Windows the closing. Method type added to allow passing the control information of the closing window.
    /// </summary>
    /// <param name="window">The window.</param>
    public virtual void WindowClosing(Control window)
    {
    }
  }
}
