namespace Component.SearchResults
{
	using Bible.Common;
	using Bible.Common.Actions;
	using Bible.Module.Common.Plugin;
	using System;
    using System.IO;
	using System.Linq;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Bible.Common.Data;
	using Bible.Module.Common.Plugin.Configuration;
	using System.Collections.ObjectModel;
	using Bible.Module.Common.Plugin.Commands;
	using Component.SearchResults.DockPanel;
	using Component.SearchResults.Data;
	using Component.SearchResults.Properties;

	/// <summary>
	/// Plugin entry point for the search results dock panel. It creates the panel lazily and keeps
	/// its tab count in step with the "SearchResultPanelCount" value in the settings bucket.
	/// </summary>
	public class ComponentProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, ILocalConfiguration
	{
        #region Private variable and constant declarations
        private const string DOCK_PANEL_NAME = "searchResultPanel";
        private const string CONFIGURATION_FILE = "Component.SearchResults.xml";

        private SearchResultsPanel _searchResultPanel = null;
		private Collection<CommandToolItem> _panelsShowingButtons = null;
        #endregion

        #region Public events
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
		#endregion

		#region IModuleInfo Members
		/// <summary>
		/// Gets the name of the module component.
		/// </summary>
		public string ModuleName
		{
			get { return Resources.ComponentName; }
		}

		/// <summary>
		/// Gets the module version.
		/// </summary>
		public string ModuleVersion
		{
			get { return this.GetType().Assembly.GetName().Version.ToString(); }
		}

		/// <summary>
		/// Gets the author of the module.
		/// </summary>
		public string Author
		{
			get { return Resources.ModuleAuthor; }
		}

		/// <summary>
		/// Gets a description of what the module do.
		/// </summary>
		public string Description
		{
			get { return Resources.ModuleDescription; }
		}

        /// <summary>
        /// Gets a image for the plugin
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Resources.Search_Folder16); }
        }

        /// <summary>
        /// Gets the big (32x32) image for the plugin
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Search_Folder32); }
        }

		/// <summary>
		/// Gets the load sequence number. The lover the number the earlier the plugin will be loaded.
		/// </summary>
		public int LoadSequence
		{
			// A very low number, so this plugin loads ahead of plugins with higher sequence
			// numbers.
			get { return -900000; }
		}
		#endregion

		#region ILocalConfiguration Members
		/// <summary>
		/// Built once on first read and cached. The click handler and PanelsVisibilityChange look
		/// up this same button instance.
		/// </summary>
		public override Collection<CommandToolItem> PanelShowingButtons
		{
			get
			{
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();
					CommandToolItem commandItem;
                    commandItem = new CommandToolItem();
                    commandItem.DynamicButtonDescription = new ToolButtonDefinition();
                    commandItem.DynamicButtonDescription.Width = 60;
                    commandItem.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    commandItem.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    // Toggleable, so the checked state can follow the panel's visibility and
                    // decide whether a click shows or hides the panel.
                    commandItem.DynamicButtonDescription.IsToggleable = true;
                    commandItem.DynamicButtonDescription.Header = Resources.ButtonName;
                    commandItem.ToolTip = Resources.ButtonNameToolTip;
                    // Must equal the dock panel name, because PanelsVisibilityChange finds the
                    // button by the panel name it is given.
                    commandItem.DynamicButtonDescription.UniqueName = ComponentProxy.DOCK_PANEL_NAME;
                    commandItem.DynamicButtonDescription.Image = new Image();
                    commandItem.DynamicButtonDescription.Image.BeginInit();
                    commandItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Search_Folder16);
                    commandItem.DynamicButtonDescription.Image.EndInit();
                    commandItem.DynamicButtonDescription.LargeImage = new Image();
                    commandItem.DynamicButtonDescription.LargeImage.BeginInit();
                    commandItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Search_Folder32);
                    commandItem.DynamicButtonDescription.LargeImage.EndInit();
                    commandItem.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;
                    _panelsShowingButtons.Add(commandItem);
                }
				return _panelsShowingButtons;
			}
		}

		/// <summary>
		/// A new configuration page is built on every read, so its constructor picks up the current
		/// panel count. Setting this property is not supported.
		/// </summary>
		public LocalConfigurationDefinition LocalConfiguration
		{
			get
			{
				Collection<IConfigurationPage> pages = new Collection<IConfigurationPage>();
				Controls.SearchPanelConfig configPage = new Controls.SearchPanelConfig();
				pages.Add(configPage);

				LocalConfigurationDefinition definition = new LocalConfigurationDefinition()
				{
					DialogTitle = Resources.SearchConfigurationDialogHeader,
					HelpText = Resources.SearchConfigurationHelpText,
					HelpTitle = Resources.SearchConfigurationHelpWindowHeader,
                    DesiredHeight = 200,
                    DesiredWidth = 285,
					HelpImage = null,
					ConfigurationFor = ConfigurationForType.SearchGroup,
					ConfigurationPages = pages,
				};
				return definition;
			}
			set
			{
				throw new NotSupportedException();
			}
		}
		#endregion

		#region Constructors
		public ComponentProxy()
		{
			// Subscribed here so that a panel count saved from the configuration page reaches the
			// panel whenever it changes.
			SettingsBucket.DataBucket.SettingsBucketChanged += SettingsBucketBucket_SettingsBucketChanged;
		}
		#endregion

		#region Public functions
		/// <summary>
		/// Initialize the plugin to allow it to work et self.
		/// </summary>
		/// <param name="initData">Data use to initialize the plugin.</param>
		public void Initialize(PluginInitData initData)
		{
			MessengerSearchResults.Results += MessengerSearchResults_Results;

            // ReadConfiguration returns defaults (PanelCount 1) when the file is missing or
            // unreadable, so the bucket always receives an int here. SearchPanelConfig casts this
            // key without checking, so it must be set before that page is built.
            Configuration config = Configuration.ReadConfiguration(System.IO.Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE), this);
            SettingsBucket.DataBucket["SearchResultPanelCount"] = config.PanelCount;
		}

		/// <summary>
		/// This function us used by the module calltr to note that all other module has been initialized and the
		/// module can start to do work that requires that all modules has been loaded
		/// </summary>
		public void Initialized()
		{
		}

		/// <summary>
		/// The Applications is placed in the process of closing so make the save its configuration and closes all file it uses.
		/// </summary>
		public void Closing()
		{
            Configuration config = new Configuration();
            if (SettingsBucket.DataBucket.ContainsKey("SearchResultPanelCount"))
            {
                config.PanelCount = (int)SettingsBucket.DataBucket["SearchResultPanelCount"];
            }
            config.ShowGroups = true;
            // Write errors are reported as messages inside WriteConfiguration, and nothing is
            // thrown from here.
            config.WriteConfiguration(System.IO.Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE), this);
        }

        public override void RequestShowPanels()
        {
            CreateOrShowHideView(true);
		}

		/// <summary>
		/// Called for every dock panel. Only this component's panel updates the toggle button, so
		/// the button stays in step when the dock host closes the panel.
		/// </summary>
		public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
		{
			if (DOCK_PANEL_NAME.Equals(panelName))
			{
				CommandToolItem item = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (item != null)
                {
                    item.IsChecked = isVisible;
                }
            }
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Create a new panel if not aulrady exist and show it.
		/// </summary>
		private void CreateOrShowHideView(bool makeVisible)
		{
			// The panel is created on first show and is auto-sized (NaN) to the dock host. The
			// stored count is applied right after creation, because a count set earlier had no
			// panel to apply to.
			if ( _searchResultPanel == null )
			{
                // Creates a new search results panels.
				_searchResultPanel = new SearchResultsPanel();
				_searchResultPanel.Height = double.NaN;
				_searchResultPanel.Width = double.NaN;
                SetResultPanelCount();
            }

            // The dock host does the actual showing or hiding through this event. Without a
            // subscriber nothing appears.
            if (this.DockPanelShowHide != null)
            {
                Image searchIcon = new Image();
                searchIcon.BeginInit();
                searchIcon.Source = CommonFunctions.GetImage(Resources.Search_Folder16);
                searchIcon.Stretch = Stretch.None;
                searchIcon.EndInit();
                this.DockPanelShowHide(this, new PanelCreationEventArgs(_searchResultPanel, makeVisible, Resources.TabName, searchIcon, AllowDockType.Bottom, DOCK_PANEL_NAME));
            }
		}

		private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
		{
			if ( _searchResultPanel == null )
			{
				// Note that we have not yet received any result panel and therefore we show it in any case,
                // no need to check the state of the button that created the event.
				CreateOrShowHideView(true);
			}
			else
			{
				// The clicked command item is found by the control that raised the click. Its
				// IsChecked state is used as the requested visibility.
				CommandToolItem button = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
				CreateOrShowHideView(button.IsChecked);
			}
		}

        /// <summary>
        /// Only the panel count key matters here; changes to other keys are ignored.
        /// </summary>
        void SettingsBucketBucket_SettingsBucketChanged(object sender, SettingsBucketChangedEvantArgs e)
        {
            if (e.Key == "SearchResultPanelCount")
            {
                SetResultPanelCount();
            }
        }
		/// <summary>
		/// Results that arrive before the panel exists are dropped, not kept for later.
		/// </summary>
		void MessengerSearchResults_Results(object sender, SearchResultsEventArgs e)
		{
            if (_searchResultPanel != null)
            {
                _searchResultPanel.ShowSearchResults(e);
            }
		}

        /// <summary>
        /// Sets the number of result panel if the data bucket and component panel exist.
        /// </summary>
        private void SetResultPanelCount()
        {
            // Both guards are needed: the key may not be set yet, and the panel may not exist yet.
            // CreateOrShowHideView calls this again after it creates the panel.
            if (SettingsBucket.DataBucket.ContainsKey("SearchResultPanelCount") && _searchResultPanel != null)
            {
                int count = (int)SettingsBucket.DataBucket["SearchResultPanelCount"];
                _searchResultPanel.PanelCount = count;
            }
        }
		#endregion
	}
}
