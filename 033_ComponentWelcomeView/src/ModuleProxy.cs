using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Common.XML;

using Source.BibleData;

using Component.WelcomeView.DockPanels;
using Component.WelcomeView.Data;
using Component.WelcomeView.Properties;

namespace Component.WelcomeView
    {
    /// <summary>
    /// Plugin proxy for the welcome panel. It loads and saves the show-at-startup setting and
    /// creates the panel once, reusing it for later show and hide requests.
    /// </summary>
    public class ModuleProxy: BaseDockPanelProxy, IPluginModule
        {
        private const string WELCOME_PANEL_NAME = "welcomeViewPanelName";
        private const string WELCOME_BUTTON_NAME = "welcomeViewButtonName";
        /// <summary>
        /// Read and written under this exact name in the user's local settings folder. Renaming it
        /// loses saved settings.
        /// </summary>
        private const string WELCOME_CONFIG_FILE = "WelcomeConfiguraiton.xml";

        private WelcomePanelView _welcomeViewPanel = null;

        private Collection<CommandToolItem> _panelsShowingButtons;

        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        #region IPluginInfo Members

        public string ModuleName
            {
            get { return Resources.ModuleName; }
            }

        public string ModuleVersion
            {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
            }

        public string Author
            {
            get { return Resources.ModuleAuthor; }
            }

        public string Description
            {
            get { return Resources.ModuleDescription; }
            }

        public BitmapImage ModuleImage
            {
            get { return CommonFunctions.GetImage(Resources.WelcomeView16); }
            }

        public BitmapImage ModuleImageBig
            {
            get { return CommonFunctions.GetImage(Resources.WelcomeView32); }
            }

        /// <summary>
        /// When this property is overrided in the derived class
        /// it determines when the plugin will be loaded in the sequence of plugins. 
        /// This is useful if one or more other plugins must be loaded first.
        /// If the is default value of 0 will be used. The higher (or lower) the sequence no. 
        /// the later the plugin will be loaded. You can only set it at at least 1000 
        /// if a graphical  panel is associated with the PlugIn.
        /// </summary>
        public int LoadSequence
            {
            // Kept at or above 1000, as the plugin has a graphical panel.
            get { return 1200; }
            }

        #endregion

        public override Collection<CommandToolItem> PanelShowingButtons
            {
            get
                {
                // Built once on first read. PanelsVisibilityChange indexes element 0, so this
                // property must have been read before that call.
                if (_panelsShowingButtons == null)
                    {
                    _panelsShowingButtons = new Collection<CommandToolItem>();
                    CommandToolItem button = new CommandToolItem();
                    button.DynamicButtonDescription = new ToolButtonDefinition();
                    button.DynamicButtonDescription.Width = 60;
                    button.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Right;
                    button.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.TextOnly;
                    // Toggleable, so IsChecked carries the wanted visibility into the click
                    // handler.
                    button.DynamicButtonDescription.IsToggleable = true;
                    button.DynamicButtonDescription.Header = Resources.ButtonHeader;
                    button.ToolTip = Resources.ButtonToolTip;
                    button.DynamicButtonDescription.UniqueName = WELCOME_BUTTON_NAME;
                    button.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
                    button.DynamicButtonDescription.Image.BeginInit();
                    button.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.WelcomeView16);
                    button.DynamicButtonDescription.Image.EndInit();
                    button.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    button.DynamicButtonDescription.LargeImage.BeginInit();
                    button.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.WelcomeView32);
                    button.DynamicButtonDescription.LargeImage.EndInit();
                    button.DynamicButtonDescription.Click = new System.Windows.RoutedEventHandler(ButtonShowHideViewPanel_Click);
                    _panelsShowingButtons.Add(button);
                    }
                return _panelsShowingButtons;
                }
            }

        public WelcomeConfiguration _configuration;

        // constructor
        public ModuleProxy()
            {
            try
                {
                // Any failure, such as a missing file or unreadable XML, falls back to defaults,
                // which show the panel at startup.
                _configuration = Serialization.XmlDeserialize<WelcomeConfiguration>(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), WELCOME_CONFIG_FILE));
                }
            catch
                {
                _configuration = new WelcomeConfiguration();
                }
            }
        #region IModule Members

        /// <summary>
        /// The method should be overridden if the DockPanel needs to be coordinated with other 
        /// DockPanel. Typically when the model has been adjusted to handle several TextViewer gui's.
        /// </summary>
        /// <param name="initData">Initial data that each plugin proxy (module) that has been properly 
        /// implemented receives when it is started (after being loaded into the main window). 
        /// The primary sources of this data is the command line and the bible.config file.</param>
        public void Initialize(PluginInitData initData)
            {
            // Don't need to initialize this module.
            }

        /// <summary>
        /// Indicates that all loaded plugins have initialized themselves. 
        /// The florder and files are still unlocked to allow updates. 
        /// When the function returns a master lock will be placed on all 
        /// all files and folder in the code base root. 
        /// This signals to all plugin that none of the file should be
        /// modified from this point forward.
        /// </summary>
        public void Initialized()
            {
            // Don't need to do anything when all the modules have bee initialzed.
            }

        public void Closing()
            {
            // Persists the setting on close. Exceptions here are not caught.
            Serialization.XmlSerialize(_configuration, Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), WELCOME_CONFIG_FILE));
            }

        public override void RequestShowPanels()
            {
            // When the setting is off, the panel is not created until the button is first clicked.
            if (_configuration.ShowAtStartup)
                CreateOrShowHideView(true);
            }

        #endregion

        private void CreateOrShowHideView(bool makeVisible)
            {
            // Every show or hide through here also rewrites the startup setting, and Closing saves
            // whatever value it holds last.
            _configuration.ShowAtStartup = makeVisible;

            // One panel instance is reused, so the startup handler is attached only once.
            if (_welcomeViewPanel == null)
                {
                _welcomeViewPanel = new WelcomePanelView();
                _welcomeViewPanel.ShowAtStartup += new WelcomePanelView.ShowAtStartupHandler(_welcomeViewPanel_ShowAtStartup);
                // NaN width and height leave the panel auto-sized by its dock host.
                _welcomeViewPanel.Height = double.NaN;
                _welcomeViewPanel.Width = double.NaN;
                }

            // Without a subscriber the panel is still created, but nothing displays it.
            if (DockPanelShowHide != null)
                {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Resources.WelcomeView16);
                image.Stretch = System.Windows.Media.Stretch.None;
                image.EndInit();

                DockPanelShowHide(this, new PanelCreationEventArgs(_welcomeViewPanel, makeVisible, Resources.ViewName, image, 
                                                                   AllowDockType.Center, WELCOME_PANEL_NAME));
                }
            }

        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
            {
            // Only one button is ever added, so index 0 is this panel's button.
            _panelsShowingButtons[0].IsChecked = isVisible;
            }

        /// <summary>
        /// Holds until the next show or hide through CreateOrShowHideView overwrites it.
        /// </summary>
        void _welcomeViewPanel_ShowAtStartup(bool show)
            {
            _configuration.ShowAtStartup = show;
            }

        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
            {
            // The first click always shows, since there is nothing to hide yet. Later clicks
            // follow the button's toggled state.
            if (_welcomeViewPanel == null)
                {
                CreateOrShowHideView(true);
                }
            else
                {
                // sender must belong to one of the buttons for a command to be found.
                CommandToolItem command = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(command.IsChecked);
                }
            }
        }
    }
