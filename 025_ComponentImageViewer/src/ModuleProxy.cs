/*
 * Hosts the image viewer in the application's plugin shell: it loads the view plugins, builds the
 * tool strip and raises the dock-panel event that shows the viewer. Image and map open requests
 * from the messenger arrive in MessengerOpenDocument_OpenDocument, which shows a panel and passes
 * the request to the current ViewDocument. _viewDocument and _currentViewType are shared by every
 * handler: new-view clicks replace the document, view-type buttons and panel activation change the
 * type and switch the current container. Configuration is read from the user's local settings
 * folder in the constructor and written back in Closing, together with the last used view type.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.Configuration;
using Component.ImageViewer.Properties;
using System.IO;
using Component.ImageViewer.Objects;
using Component.ImageViewer.Configuration;
using Component.ImageViewer.Controls;

namespace Component.ImageViewer
{
    public class ModuleProxy : Bible.Module.Common.Plugin.BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISubPluginInfo
    {
        const string CONFIGURATION_FILE = "Component.ImageViewer.xml";

        //Controls
        const string VIEW_MANAGER_PANEL_NAME = "ImageViewerContainer";
        const string VIEW_MANAGER_BUTTON_NEW_VIEW = "buttonNewView";

        /// <summary>
        /// The document that receives opened images and view-type changes; it is replaced by each
        /// new-view click and by activation of a container that belongs to another document.
        /// </summary>
        ViewDocument _viewDocument;
        Collection<CommandStrip> _toolStrips;
        private Collection<IPluginInfo> _viewPlugins;
        /// <summary>
        /// Type of the view plugin used for new containers; stays null when no plugins were found.
        /// </summary>
        private Type _currentViewType;

        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        #region IPluginInfo Members
        public string ModuleName { get { return Component.ImageViewer.Properties.Resources.ModuleName; } }
        public string ModuleVersion { get { return this.GetType().Assembly.GetName().Version.ToString(); } }
        public string Author { get { return Component.ImageViewer.Properties.Resources.ModuleAuthor; } }
        public string Description { get { return Component.ImageViewer.Properties.Resources.ModuleDescription; } }
        public System.Windows.Media.Imaging.BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.ImageViewer16); } }
        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.ImageViewer32); } }
        public int LoadSequence { get { return 1900; } }
        #endregion
        #region ISubPluginInfo Members
        /// <summary>
        /// Returns a new collection on each call, so callers that add or remove items do not change
        /// the loaded plugin list.
        /// </summary>
        public Collection<IPluginInfo> SubAddins
        {
            get
            {
                var subs = new Collection<IPluginInfo>();
                foreach (var plugin in _viewPlugins)
                    subs.Add(plugin);
                return subs;
            }
        }
        #endregion

        public Collection<CommandStrip> ToolStrips { get { return _toolStrips; } }
        /// <summary>
        /// Null until the current document has shown an image.
        /// </summary>
        public override object CurrentDocument { get { return _viewDocument.ImageLocation; } }

        ViewConfiguration ImageViewerConfiguration { get; set; }

        public ModuleProxy()
            : base()
        {
            // Must run first: the plugin loop below reads DefaultViewType from the loaded
            // configuration, and on any read failure defaults are used instead.
            ReadConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
            _viewPlugins = PluginLoader.GetOrderedPluginCollections(typeof(Component.ImageViewer.ViewPlugin.ImageViewerBase), CommonFunctions.GetApplicationRootFolder());
            // The first loaded plugin is the fallback view type when no saved type matches.
            if (_viewPlugins.Count > 0)
                _currentViewType = _viewPlugins[0].GetType();

            foreach (var plugin in _viewPlugins)
            {
                // Type.ToString gives the full type name, the same form WriteConfiguration saves.
                // With plugins A and B and a saved name equal to B's, B is chosen; with no match,
                // A stays.
                if (plugin.GetType().ToString().Equals(ImageViewerConfiguration.DefaultViewType))
                {
                    _currentViewType = plugin.GetType();
                    break;
                }
            }
            // Needs _viewPlugins, because every plugin's activating button is wired into the
            // strip.
            CreateToolStrips();

            _viewDocument = new ViewDocument();
            // The setter also refreshes views, but the new document has no containers yet.
            _viewDocument.DisplayConfiguration = ImageViewerConfiguration.ImageViewerDefenition;

            Bible.Common.Actions.MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(MessengerOpenDocument_OpenDocument);
        }

        public void Initialize(PluginInitData initData)
        {
        }

        public void Initialized() { }

        public void Closing()
        {
            // The boolean result is ignored; a failed save is reported by WriteConfiguration
            // itself.
            WriteConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
        }

        /// <summary>
        /// Takes the closed container out of its own document, which may differ from _viewDocument,
        /// then unchecks the button of the plugin that matches the closed container's view type.
        /// </summary>
        public override void WindowClosing(System.Windows.Controls.Control window)
        {
            (window as ViewContainer).ParentViewDocument.RemoveViewContainer(window as ViewContainer);
            foreach (var plugin in _viewPlugins)
                if ((plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).GetType() == (window as ViewContainer).CurrentView.GetType())
                    if ((plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.HasControls)
                        (plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.IsChecked = false;

        }

        public override void RequestShowPanels()
        {
        }

        /// <summary>
        /// Does nothing unless the shell has subscribed to DockPanelShowHide. It reuses the current
        /// container of _viewDocument or creates one, and makeVisible is passed on in the event.
        /// </summary>
        void CreateOrShowHideView(bool makeVisible)
        {
            if (DockPanelShowHide != null)
            {
                Image panelImage = new Image();
                panelImage.BeginInit();
                panelImage.Source = CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.View16);
                panelImage.Stretch = System.Windows.Media.Stretch.None;
                panelImage.EndInit();

                // A container already present, such as the one made by a new-view click, is reused
                // and the button states are left as they are.
                UserControl control = _viewDocument.GetCurrent();
                if (control == null)
                {
                    control = _viewDocument.CreateViewContainer(_currentViewType);
                    // A freshly created container uses _currentViewType, so only that plugin's
                    // button is checked.
                    foreach (var plugin in _viewPlugins)
                        if (plugin.GetType() == _currentViewType)
                            (plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.IsChecked = true;
                        else
                            (plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.IsChecked = false;
                }


                // Docked in the centre under the fixed panel name so the shell can find the viewer
                // panel again.
                DockPanelShowHide(this,
                    new PanelCreationEventArgs(control,
                        makeVisible,
                        Component.ImageViewer.Properties.Resources.TabName,
                        panelImage,
                        AllowDockType.Center,
                    VIEW_MANAGER_PANEL_NAME,
                    true));
            }
        }


        /// <summary>
        /// Keeps the toolbar and state in line with the panel that became active: when a panel is
        /// shown, every plugin button is unchecked and the one matching the container's view type
        /// is checked and becomes the current type. Non-container controls only clear the buttons.
        /// </summary>
        public override void ActiveContentChange(System.Windows.Controls.Control control, string panelName, bool isVisible, bool isDocumentView)
        {
            ViewContainer container = control as ViewContainer;

            if (isVisible)
            {
                foreach (var plugin in _viewPlugins)
                {
                    if ((plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.HasControls)
                    {
                        (plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.IsChecked = false;
                        // Only plugins whose button has controls take part, both for unchecking
                        // and for checking.
                        if (container != null && (plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).GetType() == container.CurrentView.GetType())
                        {
                            (plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase).ActivatingButton.IsChecked = isVisible;
                            if (container != null)
                                if (isVisible)
                                    _currentViewType = plugin.GetType();
                        }
                    }
                }
            }
            // Switching to a container of another document makes that document current, so later
            // images and view changes go to it; the current view type is applied to it again.
            if (container != null && isVisible && _viewDocument != container.ParentViewDocument)
            {
                _viewDocument = container.ParentViewDocument;
                _viewDocument.SetActiveViewContainer(container);
                _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
            }
        }

        /// <summary>
        /// Builds one tool strip with a new-view group and a view-management group, plus a local
        /// configuration dialog definition, and adds a second strip with the same name and position
        /// and no groups.
        /// </summary>
        private void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();
            CommandStrip imageViewerTool = new CommandStrip { Name = Component.ImageViewer.Properties.Resources.ImageViewerToolsName, LocationDesiredSequence = 1, LocationDesiredRow = 0 };
            _toolStrips.Add(imageViewerTool);

            imageViewerTool.ToolGroupType = ToolGroupType.Multimedia;
            imageViewerTool.ToolGroups = new Collection<ToolGroup>();


            ToolGroup newViewGroup = new ToolGroup { Name = Component.ImageViewer.Properties.Resources.NewViewToolGroupName };
            imageViewerTool.ToolGroups.Add(newViewGroup);
            newViewGroup.ToolItems = new Collection<CommandToolItem>();

            CommandToolItem newViewButton;


            newViewButton = new CommandToolItem();
            newViewButton.DynamicButtonDescription = new ToolButtonDefinition();
            // Width is 50, with the image above the text; the button is not a toggle, since each
            // click creates another view.
            newViewButton.DynamicButtonDescription.Width = 50;
            newViewButton.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            newViewButton.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
            newViewButton.DynamicButtonDescription.IsToggleable = false;
            newViewButton.DynamicButtonDescription.Header = Component.ImageViewer.Properties.Resources.ButtonHeaderNewImageViewer;
            newViewButton.ToolTip = Component.ImageViewer.Properties.Resources.ButtonHeaderNewImageViewerToolTip;
            newViewButton.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_NEW_VIEW;
            newViewButton.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
            newViewButton.DynamicButtonDescription.Image.BeginInit();
            newViewButton.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.View16);
            newViewButton.DynamicButtonDescription.Image.EndInit();
            newViewButton.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            newViewButton.DynamicButtonDescription.LargeImage.BeginInit();
            newViewButton.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.View32);
            newViewButton.DynamicButtonDescription.LargeImage.EndInit();
            newViewButton.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(DocumentNewView_Click);
            newViewGroup.ToolItems.Add(newViewButton);


            ToolGroup viewManagementGroup = new ToolGroup { Name = Component.ImageViewer.Properties.Resources.ViewManagementToolGroup };
            imageViewerTool.ToolGroups.Add(viewManagementGroup);
            viewManagementGroup.ToolItems = new Collection<CommandToolItem>();

            // Each plugin's activating button joins the new-view group beside the new-view button;
            // its click selects that plugin's view type.
            foreach (var plugin in _viewPlugins)
            {
                var viewPlugin = plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase;
                viewPlugin.ActivatingButton.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(ViewTypechanged_Click);
                newViewGroup.ToolItems.Add(viewPlugin.ActivatingButton);
            }

            {
                imageViewerTool.LocalConfiguration = new LocalConfigurationDefinition();
                imageViewerTool.LocalConfiguration.DialogTitle = Component.ImageViewer.Properties.Resources.ImageViewerConfigurationDialogTitle;
                imageViewerTool.LocalConfiguration.HelpText = Component.ImageViewer.Properties.Resources.ImageViewerConfigurationHelpText;
                imageViewerTool.LocalConfiguration.HelpTitle = Component.ImageViewer.Properties.Resources.ImageViewerConfigurationHelpTitle;
                // Configuration dialog is 620 by 620 and applies to the current command group.
                imageViewerTool.LocalConfiguration.DesiredHeight = 620;
                imageViewerTool.LocalConfiguration.DesiredWidth = 620;
                imageViewerTool.LocalConfiguration.HelpImage = null;
                imageViewerTool.LocalConfiguration.ConfigurationFor = ConfigurationForType.CurrentCommandGroup;
            }



            CommandStrip imageViewerAndNavigationTool = new CommandStrip { Name = Component.ImageViewer.Properties.Resources.ImageViewerToolsName, LocationDesiredSequence = 1, LocationDesiredRow = 0 };
            _toolStrips.Add(imageViewerAndNavigationTool);
            imageViewerAndNavigationTool.ToolGroups = new Collection<ToolGroup>();
        }

        /// <summary>
        /// Stores the new settings for saving and pushes them through the document setter, which
        /// refreshes every container of the current document.
        /// </summary>
        private void configurationControl_DisplayConfigurationChanged(object sender, DisplayConfigurationChangedEventArgs e)
        {
            ImageViewerConfiguration.ImageViewerDefenition = e.Configuraiton;
            _viewDocument.DisplayConfiguration = ImageViewerConfiguration.ImageViewerDefenition;
        }

        /// <summary>
        /// Finds the plugin whose button contains the clicked control, checks it and switches the
        /// current container to that view; all other buttons are unchecked. If no button contains
        /// the sender, all end up unchecked and the view stays.
        /// </summary>
        private void ViewTypechanged_Click(object sender, EventArgs e)
        {
            foreach (var plugin in _viewPlugins)
            {
                var viewPlugin = plugin as Component.ImageViewer.ViewPlugin.ImageViewerBase;
                if (viewPlugin.ActivatingButton.ContainsControl(sender))
                {
                    viewPlugin.ActivatingButton.IsChecked = true;
                    _currentViewType = viewPlugin.GetType();
                    _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
                }
                else
                    viewPlugin.ActivatingButton.IsChecked = false;
            }
        }


        /// <summary>
        /// Handles image and map requests only, the types the images panel sends. Any exception is
        /// reported through the messenger, not rethrown.
        /// </summary>
        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
        {
            // Other document types are ignored without a message.
            if (oa.Type == DocumentType.Image ||
                oa.Type == DocumentType.Map)
                try
                {
                    // A Document that is not a string throws here and is reported by the catch
                    // below.
                    var command = (string)oa.Document;
                    MessengerInfoMessage.SendMessage(this, String.Format("{0} {1}", Component.ImageViewer.Properties.Resources.OpenMessageText, command), MessageType.info);
                    // Runs before ShowImage so a container exists to show the image; without a
                    // subscriber none is created, and the document only stores the content.
                    CreateOrShowHideView(true);
                    if (_viewDocument != null)
                        _viewDocument.ShowImage(oa);
                }
                catch (Exception e)
                {
                    MessengerInfoMessage.SendExceptionMessage(this, e);
                }
        }

        /// <summary>
        /// Adds one more container with the current view type to the existing document, shows it,
        /// and reapplies the display settings to all of its containers.
        /// </summary>
        void DocumentCloneCurrentView_Click(object sender, EventArgs e)
        {
            if (_viewPlugins.Count > 0)
            {
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
                _viewDocument.RefreshViews();
            }
        }

        /// <summary>
        /// Each click starts a separate document, so images opened later go only to the new panel;
        /// earlier panels keep their documents and become current again when activated.
        /// </summary>
        void DocumentNewView_Click(object sender, EventArgs e)
        {
            if (_viewPlugins.Count > 0)
            {
                _viewDocument = new ViewDocument();
                _viewDocument.DisplayConfiguration = ImageViewerConfiguration.ImageViewerDefenition;
                // Created before the show call so that CreateOrShowHideView reuses this container
                // instead of making another.
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
            }
        }

        private bool WriteConfiguration(string filename)
        {
            // Records the last used view type so the next start picks the same plugin.
            if (_currentViewType != null)
                ImageViewerConfiguration.DefaultViewType = _currentViewType.ToString();
            //Write configuration
            try
            {
                // StreamWriter replaces any existing file.
                using (TextWriter writer = new StreamWriter(filename))
                {
                    XmlSerializer serializer = new XmlSerializer(ImageViewerConfiguration.GetType());
                    serializer.Serialize(writer, ImageViewerConfiguration);
                    writer.Flush();
                }
            }
            catch (Exception exp)
            {
                // Failures are reported to the user and turned into a false result rather than
                // thrown.
                MessengerInfoMessage.SendExceptionMessage(this, Component.ImageViewer.Properties.Resources.FailedToSaveConfigMessageText, exp);
                return false;
            }
            return true;
        }
        private void ReadConfiguration(string filename)
        {
            try
            {
                // DTD processing is prohibited and no resolver is set, so a file with a DTD or
                // external references fails to load and falls into the catch.
                using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ViewConfiguration));
                    ImageViewerConfiguration = serializer.Deserialize(reader) as ViewConfiguration;
                }
            }
            catch (Exception exp)
            {
                // A missing, unreadable or invalid file gives a default configuration, so startup
                // continues.
                ImageViewerConfiguration = new ViewConfiguration();
                MessengerInfoMessage.SendExceptionMessage(this, Component.ImageViewer.Properties.Resources.FailedToReadConfigMessageText, exp);
            }
        }
    }
}
