using System;
using System.Collections.ObjectModel;
using System.Linq;

using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

namespace Component.Multimedia
{
    /// <summary>
    /// Represents the interface for a component proxy
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        #region Constants

        /// <summary>
        /// Defines the unique name for the multimedia manager panel.
        /// </summary>
        private const string MULTIMEDIA_MANAGER_PANEL_NAME = "multimediaManagerPanelName";

        #endregion Constants

        #region Variables

        /// <summary>
        /// The current panel used for managing the multimedia visibility.
        /// </summary>
        DockPanels.MultimediaManagerPanel _multimediaManagersPanel;

        /// <summary>
        /// Contains the buttons that show or hide panels
        /// </summary>
        private Collection<CommandToolItem> _panelsShowingButtons;

        #endregion Variables

        #region Properties

        /// <summary>
        /// The name of this module
        /// </summary>
        public string ModuleName
        {
            get { return Properties.Resources.ModuleName; }
        }

        /// <summary>
        /// The version of this module
        /// </summary>
        public string ModuleVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// The author of this module
        /// </summary>
        public string Author
        {
            get { return Properties.Resources.ModuleAuthor; }
        }

        /// <summary>
        /// The description of this module
        /// </summary>
        public string Description
        {
            get { return Properties.Resources.ModuleDescription; }
        }

        /// <summary>
        /// The image of this module
        /// </summary>
        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Properties.Resources.MultimediaManager16); }
        }

        /// <summary>
        /// The image of this module
        /// </summary>
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Properties.Resources.MultimediaManager32); }
        }

        /// <summary>
        /// The LoadSequence of this module.
        /// Since this module is not directly dependent on other modules
        /// it can be loaded after other modules to ensure they are available.
        /// Lower load sequence means earlier loading.
        /// </summary>
        public int LoadSequence
        {
            // Higher values load later, so this module loads after modules with lower numbers.
            get { return 1600; }
        }

        /// <summary>
        /// Contains the command buttons that show or hide panels of this module.
        /// </summary>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // The button list is built once, on first read, and the same instance is returned
                // afterwards.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();
                    
                    CommandToolItem bt = new CommandToolItem();
                    bt.DynamicButtonDescription = new ToolButtonDefinition();
                    bt.DynamicButtonDescription.Width = 50;// Length
                    bt.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    bt.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageOnly;
                    bt.DynamicButtonDescription.IsToggleable = true;
                    bt.DynamicButtonDescription.Header = Properties.Resources.ButtonHeader;
                    bt.ToolTip = Properties.Resources.ButtonToolTip;
                    // The unique name links this button to the panel. PanelsVisibilityChange and
                    // the PanelCreationEventArgs use the same constant.
                    bt.DynamicButtonDescription.UniqueName = MULTIMEDIA_MANAGER_PANEL_NAME;
                    bt.DynamicButtonDescription.Image = new Image();
                    // The large icon needs a separate Image, because a WPF element can have only
                    // one parent.
                    bt.DynamicButtonDescription.Image.BeginInit();
                    bt.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.MultimediaManager16);
                    bt.DynamicButtonDescription.Image.EndInit();
                    bt.DynamicButtonDescription.LargeImage = new Image();
                    bt.DynamicButtonDescription.LargeImage.BeginInit();
                    bt.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.MultimediaManager32);
                    bt.DynamicButtonDescription.LargeImage.EndInit();
                    bt.DynamicButtonDescription.Click = new RoutedEventHandler(this.ButtonShowHideViewPanel_Click);
                    _panelsShowingButtons.Add(bt);
                }
                return _panelsShowingButtons;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates an instance of the Multimedia ModuleProxy class.
        /// </summary>
        public ModuleProxy() : base()
        {
        }

        #endregion Constructors

        #region Event

        /// <summary>
        /// Happens when the panel has to be created / closed
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        #endregion Event

        #region Methods

        /// <summary>
        /// Gets called when the program is closing.
        /// </summary>
        /// <remarks>It is suggest for the plugin modules do cleanup of its resources.</remarks>
        public void Closing()
        {
            // The panel's configuration is saved only if the panel was created in this session.
            if (this._multimediaManagersPanel != null)
            {
                this._multimediaManagersPanel.SaveConfiguration();
            }
        }

        /// <summary>
        /// Initializes this plugin with a reference to the initializing data.
        /// </summary>
        /// <param name="initData">The initializing data.</param>
        /// <remarks>Gets called before Initialized but after the modules have been loaded.</remarks>
        public void Initialize(PluginInitData initData)
        {
        }

        /// <summary>
        /// Called when the plugin modules have been initialized.
        /// </summary>
        public void Initialized()
        {
        }

        /// <summary>
        /// Show the defined panels whenever requested to show panels in case the panels are not already shown.
        /// </summary>
        public override void RequestShowPanels()
        {
            // Always requests the visible state.
            this.CreateOrShowHideView(true);
        }

        /// <summary>
        /// Changes the panel visibility buttons accordingly to the current panel visibility.
        /// </summary>
        /// <param name="control">The control the value has changed.</param>
        /// <param name="panelName">The unique panel name</param>
        /// <param name="isVisible">Satates if the control is visible or not.</param>
        public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
            // Notifications for other panels are ignored.
            if (MULTIMEDIA_MANAGER_PANEL_NAME.Equals(panelName))
            {
                var button = _panelsShowingButtons.FirstOrDefault(b => 
                    b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (button != null)
                {
                    // Keeps the toggle in step when the panel is shown or closed by other means.
                    button.IsChecked = isVisible;
                }
            }
        }

        #endregion Methods

        #region BaseDockPanelProxy

        /// <summary>
        /// This method is used to create or show/hide the main view.
        /// </summary>
        /// <param name="makeVisible">Set this parameter to true to make the main view visible.</param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // One panel instance is created on first use and reused for every later show or hide.
            // Its loaded tree and player therefore survive hiding.
            if (this._multimediaManagersPanel == null)
            {
                this._multimediaManagersPanel = new DockPanels.MultimediaManagerPanel();
                // NaN means Auto, so the dock host decides the size.
                this._multimediaManagersPanel.Height = double.NaN;
                this._multimediaManagersPanel.Width = double.NaN;
            }
            // Without a subscriber, the panel is created but never shown.
            if (this.DockPanelShowHide != null)
            {
                // A fresh Image is built on each call, because a WPF element can sit in only one
                // visual tree at a time.
                Image headerIcon = new Image();
                headerIcon.BeginInit();
                headerIcon.Source = CommonFunctions.GetImage(Properties.Resources.MultimediaManager16);
                headerIcon.Stretch = System.Windows.Media.Stretch.None;
                headerIcon.EndInit();

                // The panel may only be docked at the top or bottom.
                this.DockPanelShowHide(this, new PanelCreationEventArgs(this._multimediaManagersPanel, makeVisible,
                    Properties.Resources.TabName, headerIcon, AllowDockType.Top | AllowDockType.Bottom, 
                    MULTIMEDIA_MANAGER_PANEL_NAME));
            }
        }

        /// <summary>
        /// Handles the event thrown from the button when it is pressed.
        /// This handles the visibility/activation of the document view panel.
        /// </summary>
        /// <param name="sender">The object that made the call.</param>
        /// <param name="e">The event parameters.</param>
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // The first click always shows the panel.
            if (_multimediaManagersPanel == null)
            {
                this.CreateOrShowHideView(true);
            }
            else
            {
                // Later clicks pass the toggle's checked state, so the panel's visibility follows
                // the button.
                var toolBarButton = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                this.CreateOrShowHideView(toolBarButton.IsChecked);
            }
        }

        #endregion BaseDockPanelProxy
    }
}
