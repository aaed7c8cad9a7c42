namespace Component.Images
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Bible.Common;
    using Bible.Module.Common.Plugin;
    using Bible.Module.Common.Plugin.Commands;

    /// <summary>
    ///     Plugin proxy for the images manager panel.
    /// </summary>
    public class ModuleProxy : Bible.Module.Common.Plugin.BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        /// <summary>
        /// The same name identifies the toggle button, the dock panel sent in
        /// PanelCreationEventArgs and the panel checked in PanelsVisibilityChange. All three must
        /// stay equal.
        /// </summary>
        private const string IMAGE_MANAGER_PANEL_NAME = "imageManagerPanelName";
        private Component.Images.DockPanels.ImagesManagerPanel _imageManagersPanel;
        private Collection<CommandToolItem> _panelsShowingButtons;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModuleProxy" /> class.
        /// </summary>
        public ModuleProxy()
            : base()
        {
        }

        /// <summary>
        ///     Occurs when dock panel show/hide requested.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        /// <summary>
        ///     Gets the name of this module.
        /// </summary>
        /// <value>The module name.</value>
        public string ModuleName
        {
            get
            {
                return Component.Images.Properties.Resources.ModuleName;
            }
        }

        /// <summary>
        ///     Gets the version of this module/tool instance.
        /// </summary>
        /// <value>The module version.</value>
        public string ModuleVersion
        {
            get
            {
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        ///     Gets the author of this module.
        /// </summary>
        /// <value>The author of this module.</value>
        /// <remarks>This value is used in formats.</remarks>
        public string Author
        {
            get
            {
                return Component.Images.Properties.Resources.ModuleAuthor;
            }
        }

        /// <summary>
        ///     Gets the description of this module.
        /// </summary>
        /// <value>The description of this module.</value>
        public string Description
        {
            get
            {
                return Component.Images.Properties.Resources.ModuleDescription;
            }
        }

        /// <summary>
        /// Gets the module image.
        /// </summary>
        /// <value>The module image.</value>
        public System.Windows.Media.Imaging.BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.ImagesManager16);
            }
        }

        /// <summary>
        /// Gets the module image big.
        /// </summary>
        /// <value>The module image big.</value>
        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.ImagesManager32);
            }
        }

        /// <summary>
        ///     Gets the load sequence. Is is an unsigned integer with 0 as the lowest sequence. 
        ///     Lower sequence items are loaded first.
        /// </summary>
        /// <value>The load sequence.</value>
        public int LoadSequence
        {
            get
            {
                // Lower values load first, so this module loads after any module with a smaller
                // value.
                return 1800;
            }
        }

        /// <summary>
        ///     Gets the panel showing buttons.
        /// </summary>
        /// <value>The panel showing buttons.</value>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // Built once, and the same items are returned afterwards, so
                // PanelsVisibilityChange updates the same button instance the host shows.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();

                    // Create a command tool item for ONE single button only.
                    var buttonOne = new CommandToolItem();
                    buttonOne.DynamicButtonDescription = new ToolButtonDefinition();
                    buttonOne.DynamicButtonDescription.Width = 50;
                    buttonOne.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
                    buttonOne.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    // Toggleable so the button keeps a checked state, which the click handler
                    // reads to decide whether to show or hide.
                    buttonOne.DynamicButtonDescription.IsToggleable = true;

                    // The text for the panel-open/close button.
                    buttonOne.DynamicButtonDescription.Header = Properties.Resources.ButtonHeader;
                    buttonOne.ToolTip = Properties.Resources.ButtonToolTip;

                    // The name of the panel as the unique name
                    buttonOne.DynamicButtonDescription.UniqueName = IMAGE_MANAGER_PANEL_NAME;

                    // Button image is 16x16 px
                    buttonOne.DynamicButtonDescription.Image = new Image();
                    buttonOne.DynamicButtonDescription.Image.BeginInit();
                    buttonOne.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.ImagesManager16);
                    buttonOne.DynamicButtonDescription.Image.EndInit();

                    // Large button image is 32x32 px
                    buttonOne.DynamicButtonDescription.LargeImage = new Image();
                    buttonOne.DynamicButtonDescription.LargeImage.BeginInit();
                    buttonOne.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.ImagesManager32);
                    buttonOne.DynamicButtonDescription.LargeImage.EndInit();

                    // Connect the button with the method that handles the click.
                    // Note that RoutedEventHandler is used here.
                    buttonOne.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;

                    // Add button 1 to the collection of buttons/items 
                    _panelsShowingButtons.Add(buttonOne);
                }

                return _panelsShowingButtons;
            }
        }

        /// <summary>
        /// This will signal that the application is closing. This method is called before Unload for every plugin
        /// </summary>
        public void Closing()
        {
            // Check for null
            if (this._imageManagersPanel != null)
            {
                // Runs before Unload. A panel that was never created has read and built nothing,
                // so there is nothing to save.
                this._imageManagersPanel.SaveConfiguration();
            }
        }

        /// <summary>
        /// Initializes the specified data.
        /// </summary>
        /// <param name="initData">The initialize data.</param>
        public void Initialize(PluginInitData initData)
        {
        }

        /// <summary>
        /// Initializeds this instance.
        /// </summary>
        public void Initialized()
        {
        }

        /// <summary>
        ///     Method to be used when change the visibility setting of a dock panel.
        /// </summary>
        public override void RequestShowPanels()
        {
            // Always asks to show; hiding happens only through the button.
            this.CreateOrShowHideView(true);
        }

        /// <summary>
        /// Panelses the visibility change.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="panelName">Name of the panel.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
            // Check for panel name to change the state
            if (IMAGE_MANAGER_PANEL_NAME.Equals(panelName))
            {
                // Relies on PanelShowingButtons having been read already, because the field stays
                // null until then.
                var button = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (button != null)
                {
                    // Keeps the button in step when the host shows or closes the panel without the
                    // button.
                    button.IsChecked = isVisible;
                }
            }
        }

        /// <summary>
        /// Create dock panel
        /// </summary>
        /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // Create the panel when needed
            if ((null == _imageManagersPanel))
            {
                // Created once and reused, so hiding keeps the tree and its layout until Closing
                // saves it.
                _imageManagersPanel = new DockPanels.ImagesManagerPanel();

                // NaN means Auto size in WPF, which lets the dock host size the panel.
                _imageManagersPanel.Height = double.NaN;
                _imageManagersPanel.Width = double.NaN;
            }

            // Without a subscriber, the panel is created but never shown.
            if (null != this.DockPanelShowHide)
            {
                // Icon that is used in dock panel for the header (16 x 16), normal sized icon!
                System.Windows.Controls.Image header = new System.Windows.Controls.Image();
                header.BeginInit();
                header.Source = CommonFunctions.GetImage(Properties.Resources.ImagesManager16);
                // Stretch None keeps the 16x16 icon at its own size in the header.
                header.Stretch = System.Windows.Media.Stretch.None;
                header.EndInit();

                // Execute the event
                this.DockPanelShowHide(
                    this,
                    new PanelCreationEventArgs(
                        _imageManagersPanel, 
                        makeVisible, 
                        Properties.Resources.TabName, 
                        header, 
                        AllowDockType.Left | AllowDockType.Right | AllowDockType.Top | AllowDockType.Bottom | AllowDockType.Center, 
                        IMAGE_MANAGER_PANEL_NAME));
            }
        }

        /// <summary>
        /// Buttons the show hide view panel_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // Create the panel when it does not exist yet
            if (null == _imageManagersPanel)
            {
                // The first click always shows the panel, whatever the button state. Later clicks
                // find the button holding the clicked control and show or hide the panel from its
                // checked state.
                this.CreateOrShowHideView(true);
            }
            else
            {
                // Find the button in the listing that we are using
                var button = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));

                // Show it when it's checked, hide it when it is no longer checked.
                this.CreateOrShowHideView(button.IsChecked);
            }
        }
    }
}
