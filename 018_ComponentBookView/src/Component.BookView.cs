/*
 * Hosts book views inside the plugin host and keeps them in step with open-document messages,
 * toolbar clicks and settings. The ModuleProxy constructor loads an XML view configuration from
 * the user's local settings folder. It then loads the view plugins and picks the starting view
 * type: the first plugin, unless one's full type name matches the saved DefaultViewType. Next it
 * builds the tool strips, creates a ViewDocument and subscribes to book-open messages. An opened
 * BookLocation is wrapped in ViewDisplayArguments and shown by every ViewContainer of the active
 * ViewDocument, and view-type buttons swap the view in its current container. Closing writes the
 * chosen view type and display settings back to the same file.
 */
namespace Component.BookView {
    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Imaging;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Module interface class for use with addin, plugin or module scheme.
    /// </summary>
    public class ModuleProxy : Bible.Module.Common.Plugin.BaseDockPanelProxy, Bible.Module.Common.Plugin.IPluginModule, Bible.Module.Common.Plugin.IPluginInfo, Bible.Module.Common.Plugin.IToolCommands, Bible.Module.Common.Plugin.ISubPluginInfo, Bible.Module.Common.Plugin.CommonCommands.ISupportedCommonCommands {
        
        /// <summary>
        /// Combined with the user local settings folder in both the constructor and Closing, so the
        /// configuration is read from and written to the same path.
        /// </summary>
        private const string CONFIGURATION_FILE = "Component.BookView.xml";

        /// <summary>
        /// Target of opens, view switches and new containers. DocumentNewView_Click replaces it
        /// with a fresh ViewDocument. ActiveContentChange replaces it with the parent of whichever
        /// container becomes active, so several documents can exist, each reachable through its
        /// containers' ParentViewDocument.
        /// </summary>
        private Component.BookView.Objects.ViewDocument _viewDocument;

        /// <summary>
        /// Panel name passed in every PanelCreationEventArgs raised by CreateOrShowHideView.
        /// </summary>
        private const string VIEW_MANAGER_PANEL_NAME = "BookViewContainer";
        
        /// <summary>
        /// Unique name given to the new-view button's description in CreateToolStrips.
        /// </summary>
        private const string VIEW_MANAGER_BUTTON_NEW_VIEW = "buttonNewView";

        /// <summary>
        /// Filled once by CreateToolStrips in the constructor; the ToolStrips property returns this
        /// same instance.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.CommandStrip> _toolStrips;
        
        /// <summary>
        /// Replaced with a new collection and a new configuration control on every read of
        /// ConfigurationPages.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Configuration.IConfigurationPage> _configurationPages;
        
        /// <summary>
        /// Set once in the constructor. Every item is also cast to BookViewBase elsewhere in this
        /// class.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.IPluginInfo> _viewPlugins;
        
        /// <summary>
        /// Stays null when no view plugin was loaded. Otherwise it is used for new containers and
        /// view switches, and it is saved as DefaultViewType on Closing.
        /// </summary>
        private System.Type _currentViewType;
        
        /// <summary>
        /// Rebuilt from scratch on every read of CommonCommands.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.CommonCommands.SupportedCommand> _commonCommands;
        
        /// <summary>
        /// Raised only by CreateOrShowHideView. With no subscriber, that method neither creates a
        /// container nor shows a panel.
        /// </summary>
        public override event System.EventHandler<Bible.Module.Common.Plugin.PanelCreationEventArgs> DockPanelShowHide;
        
        /// <summary>
        /// Human readable module name that is show to users.
        /// </summary>
        public string ModuleName {
            get {
                return Component.BookView.Properties.Resources.ModuleName;
            }
        }
        
        /// <summary>
        /// Get the version of this module. Use .NET framework supported major, minor, build, revision.
        /// </summary>
        public string ModuleVersion {
            get {
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }
        
        /// <summary>
        /// Human readable information about the author of this module.
        /// </summary>
        public string Author {
            get {
                return Component.BookView.Properties.Resources.ModuleAuthor;
            }
        }
        
        /// <summary>
        /// Human readable description of this module. Used for users on what this module does.
        /// </summary>
        public string Description {
            get {
                return Component.BookView.Properties.Resources.ModuleDescription;
            }
        }
        
        /// <summary>
        /// Small 16x16 pixel image to be used as module image.
        /// </summary>
        public BitmapImage ModuleImage {
            get {
                return Bible.Common.CommonFunctions.GetImage(Component.BookView.Properties.Resources.BookView16);
            }
        }
        
        /// <summary>
        /// Large 32x32 pixel image to be used as module image.
        /// </summary>
        public BitmapImage ModuleImageBig {
            get {
                return Bible.Common.CommonFunctions.GetImage(Component.BookView.Properties.Resources.BookView32);
            }
        }
        
        /// <summary>
        /// The Module must define the sequence in which it wants to be loaded. No dependencies can be expressed. 
        /// </summary>
        /// <remarks>Each module should use a value between 1 and 1000. 100 is deafult. The lower value first.</remarks>
        public int LoadSequence {
            get {
                // Fixed at the default of 100 described above, so this module takes no special
                // place in the load order.
                return 100;
            }
        }
        
        /// <summary>
        /// Any additional Addins that are available within the Addin must be identified here.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.IPluginInfo> SubAddins {
            get {
                // Copies into a new collection, so callers can add or remove items without
                // changing _viewPlugins. The plugin objects themselves are shared.
                System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.IPluginInfo> addinCollection = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.IPluginInfo>();
                foreach (Bible.Module.Common.Plugin.IPluginInfo viewPlugin in _viewPlugins) {
                    addinCollection.Add(viewPlugin);
                }
                return addinCollection;
            }
        }
        
        /// <summary>
        /// List of main menu items that this component wishes to register.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.CommandStrip> ToolStrips {
            get {
                return _toolStrips;
            }
        }
        
        public override object CurrentDocument {
            get {
                // Location from the last ShowBookText on the current ViewDocument. It is null
                // until a book is opened there, and a document made by DocumentNewView_Click
                // starts with null.
                return _viewDocument.CurrentBookLocation;
            }
        }
        
        /// <summary>
        /// Called by the host to discover which configuration pages are present
        /// for configuration this addin.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Configuration.IConfigurationPage> ConfigurationPages  
        {
            get 
            {
                // A new BookViewConfig is created on each read, and each one subscribes its own
                // change handler.
                _configurationPages = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Configuration.IConfigurationPage>();
                // The page is seeded with the display definition loaded by ReadConfiguration, so
                // BookViewConfiguration must already be set.
                Component.BookView.Controls.BookViewConfig configurationControl = new Component.BookView.Controls.BookViewConfig(BookViewConfiguration.BookViewDefenition);
                // Edits made in the page return through
                // configurationControl_DisplayConfigurationChanged, which stores them and
                // refreshes the current document.
                configurationControl.DisplayConfigurationChanged += new Component.BookView.Configuration.DisplayConfigurationChangedEventHandler(this.configurationControl_DisplayConfigurationChanged);
                _configurationPages.Add(configurationControl);
                return _configurationPages;
            }
        }
        
        /// <summary>
        /// Order matters. ReadConfiguration must run first because plugin selection reads
        /// DefaultViewType and CreateToolStrips reads ConfigurationPages. CreateToolStrips must
        /// follow plugin loading because it adds each plugin's activating button.
        /// </summary>
        public ModuleProxy() {
            string configurationFileFullPath = System.IO.Path.Combine(Bible.Common.CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE);
            ReadConfiguration(configurationFileFullPath);
            // View plugins derived from BookViewBase are discovered under the application root
            // folder, in the loader's order.
            _viewPlugins = Bible.Module.Common.Plugin.PluginLoader.GetOrderedPluginCollections(typeof(Component.BookView.ViewPlugin.BookViewBase), Bible.Common.CommonFunctions.GetApplicationRootFolder());
            // Fallback choice. Example: with plugins A and B and a saved DefaultViewType equal to
            // B's full type name, the loop below picks B; if the saved name matches neither, A
            // stays current.
            if ((_viewPlugins.Count > 0)) {
                _currentViewType = _viewPlugins[0].GetType();
            }
            foreach (Bible.Module.Common.Plugin.IPluginInfo viewPlugin in _viewPlugins) {
                // Type.ToString gives the namespace-qualified name, and Equals compares it
                // exactly, so a renamed or moved view type no longer matches the saved value.
                if (viewPlugin.GetType().ToString().Equals(BookViewConfiguration.DefaultViewType)) {
                    _currentViewType = viewPlugin.GetType();
                    break;
                }
            }
            CreateToolStrips();
            // Generate ViewDocument to use from this module.
            _viewDocument = new Component.BookView.Objects.ViewDocument();
            // The new document has no containers yet, so the RefreshViews run by this setter only
            // stores the definition.
            _viewDocument.DisplayConfiguration = this.BookViewConfiguration.BookViewDefenition;
            // Static messenger event: this handler runs for every open-document message sent in
            // the application.
            Bible.Common.Actions.MessengerOpenDocument.OpenDocument += new Bible.Common.Actions.OpenDocumentEventHandler(this.MessengerOpenDocument_OpenDocument);
        }

        /// <summary>
        /// Called by the host to perform any initialization needed before your addin interacts with the host.
        /// </summary>
        public void Initialize(Bible.Module.Common.Plugin.PluginInitData initData) {
        }
        
        /// <summary>
        /// Called by the host when all addins have been initialized.
        /// At this point the addins may interact with the host or 
        /// other addins.
        /// </summary>
        public void Initialized() {
        }
        
        /// <summary>
        /// Called by the host to allow the addin to close down and release resources. 
        /// </summary>
        public void Closing() {
            string configurationFileFullPath = System.IO.Path.Combine(Bible.Common.CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE);
            // The boolean result is not used here; a failed save is already reported by a message
            // inside WriteConfiguration.
            WriteConfiguration(configurationFileFullPath);
        }

        /// <summary>
        /// The window must be a ViewContainer. It is removed from its own parent document, which
        /// may differ from _viewDocument. Then the activating button of the plugin matching the
        /// closed view's type is unchecked, but only if that button has controls.
        /// </summary>
        public override void WindowClosing(System.Windows.Controls.Control window) {
            ((Component.BookView.Controls.ViewContainer)window).ParentViewDocument.RemoveViewContainer((Component.BookView.Controls.ViewContainer)window);
            foreach (Bible.Module.Common.Plugin.IPluginInfo viewPlugin in _viewPlugins) {
                if ((viewPlugin.GetType() == ((Component.BookView.Controls.ViewContainer)window).CurrentView.GetType()) 
                        && ((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.HasControls) {
                    ((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.IsChecked = false;
                }
            }
        }

        public override void RequestShowPanels() {
            int count = _viewPlugins.Count;
        }

        /// <summary>
        /// Reuses the current container of _viewDocument, or creates one with _currentViewType and
        /// checks only that plugin's button. It then asks the host to dock or show it on the left
        /// under the tab name and panel name. Nothing happens without a DockPanelShowHide
        /// subscriber.
        /// </summary>
        private void CreateOrShowHideView(bool makeVisible) {
            if ((this.DockPanelShowHide != null)) {
                System.Windows.Controls.UserControl aView;
                // The tab icon is built between BeginInit and EndInit so its source and stretch
                // are applied as one initialization.
                System.Windows.Controls.Image imageSource = new System.Windows.Controls.Image();
                imageSource.BeginInit();
                imageSource.Source = Bible.Common.CommonFunctions.GetImage(Component.BookView.Properties.Resources.View16);
                imageSource.Stretch = System.Windows.Media.Stretch.None;
                imageSource.EndInit();
                // Null for a fresh document, or after its last container was removed, which leads
                // to a new container below.
                aView = _viewDocument.GetCurrent();
                if ((aView == null)) {
                    aView = _viewDocument.CreateViewContainer(_currentViewType);
                    // Only the plugin whose type equals _currentViewType ends up checked; every
                    // other button is cleared.
                    foreach (Bible.Module.Common.Plugin.IPluginInfo viewPlugin in _viewPlugins) {
                        if (viewPlugin.GetType() == _currentViewType) {
                            ((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.IsChecked = true;
                        }
                        else {
                            ((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.IsChecked = false;
                        }
                    }
                }
                this.DockPanelShowHide(this, new Bible.Module.Common.Plugin.PanelCreationEventArgs(aView, makeVisible, Component.BookView.Properties.Resources.TabName, imageSource, Bible.Module.Common.Plugin.AllowDockType.Left, VIEW_MANAGER_PANEL_NAME, true));
            }
        }

        /// <summary>
        /// Runs when the host changes the active content. When the content becomes visible, every
        /// activating button that has controls is cleared. If the content is a ViewContainer, the
        /// button for its view type is then rechecked and that type becomes _currentViewType.
        /// </summary>
        public override void ActiveContentChange(System.Windows.Controls.Control control, string panelName, bool isVisible, bool isDocumentView) {
            Component.BookView.Controls.ViewContainer viewContainer = control as Component.BookView.Controls.ViewContainer;
            if (isVisible) {
                foreach (Bible.Module.Common.Plugin.IPluginInfo viewPlugin in _viewPlugins) {
                    if (((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.HasControls) {
                        ((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.IsChecked = false;
                        // A visible control that is not a ViewContainer leaves every button
                        // cleared.
                        if ((viewContainer != null) 
                                    && (((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).GetType() == viewContainer.CurrentView.GetType())) {
                            ((Component.BookView.ViewPlugin.BookViewBase)viewPlugin).ActivatingButton.IsChecked = isVisible;
                            if ((viewContainer != null)) {
                                if (isVisible) {
                                    _currentViewType = viewPlugin.GetType();
                                }
                            }
                        }
                    }
                }
            }
            // Example: documents D1 and D2 each own a container, and _viewDocument is D1.
            // Activating D2's container makes D2 the target for later opens. It sets that
            // container as current and applies _currentViewType to it, re-showing the stored
            // content.
            if (((viewContainer != null) 
                        && isVisible) 
                        && (_viewDocument != viewContainer.ParentViewDocument)) {
                _viewDocument = viewContainer.ParentViewDocument;
                // Must precede the switch, which acts on the current container.
                // SetActiveViewContainer accepts the container because it belongs to the document
                // just assigned.
                _viewDocument.SetActiveViewContainer(viewContainer);
                _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
            }
        }

        /// <summary>
        /// Builds two strips with the same name, sequence 1 and row 0. The first has the Books
        /// group type, a group holding the new-view and view-type buttons, a second empty group and
        /// a local configuration dialog. The second strip has an empty list of groups.
        /// </summary>
        private void CreateToolStrips() {
            _toolStrips = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.CommandStrip>();
            Bible.Module.Common.Plugin.Commands.CommandStrip aStrip;
            Bible.Module.Common.Plugin.Commands.ToolGroup tGrp;
            Bible.Module.Common.Plugin.Commands.CommandToolItem tgiNewView;
            Bible.Module.Common.Plugin.Commands.ToolGroup viewManagementToolGroup;
            Bible.Module.Common.Plugin.Commands.CommandStrip aDisabledStrip;
            aStrip = new Bible.Module.Common.Plugin.Commands.CommandStrip {Name = Component.BookView.Properties.Resources.BookViewToolsName, LocationDesiredSequence = 1, LocationDesiredRow = 0};
            _toolStrips.Add(aStrip);
            aStrip.ToolGroupType = Bible.Module.Common.Plugin.Commands.ToolGroupType.Books;
            aStrip.ToolGroups = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.ToolGroup>();
            // This group receives the new-view button and, in the loop below, each plugin's
            // activating button.
            tGrp = new Bible.Module.Common.Plugin.Commands.ToolGroup {Name = Component.BookView.Properties.Resources.NewViewToolGroupName};
            aStrip.ToolGroups.Add(tGrp);
            tGrp.ToolItems = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.CommandToolItem>();
            // ---------------------------
            // Create new view for the current document button
            // ---------------------------
            tgiNewView = new Bible.Module.Common.Plugin.Commands.CommandToolItem();
            tgiNewView.DynamicButtonDescription = new Bible.Module.Common.Plugin.Commands.ToolButtonDefinition();
            // A 50-wide, non-toggle button showing both image and text, with the image on the
            // right.
            tgiNewView.DynamicButtonDescription.Width = 50;
            tgiNewView.DynamicButtonDescription.ImagePosition = Bible.Module.Common.Plugin.Commands.ButtonImagePosition.Right;
            tgiNewView.DynamicButtonDescription.PartVisibility = Bible.Module.Common.Plugin.Commands.ButtonPartVisibility.ImageAndText;
            tgiNewView.DynamicButtonDescription.IsToggleable = false;
            tgiNewView.DynamicButtonDescription.Header = Component.BookView.Properties.Resources.ButtonHeaderNewBookView;
            tgiNewView.ToolTip = Component.BookView.Properties.Resources.ButtonHeaderNewBookViewToolTip;
            tgiNewView.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_NEW_VIEW;
            tgiNewView.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
            tgiNewView.DynamicButtonDescription.Image.BeginInit();
            // Small and large images are each built between BeginInit and EndInit, from the 16 and
            // 32 pixel view resources.
            tgiNewView.DynamicButtonDescription.Image.Source = Bible.Common.CommonFunctions.GetImage(Component.BookView.Properties.Resources.View16);
            tgiNewView.DynamicButtonDescription.Image.EndInit();
            tgiNewView.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            tgiNewView.DynamicButtonDescription.LargeImage.BeginInit();
            tgiNewView.DynamicButtonDescription.LargeImage.Source = Bible.Common.CommonFunctions.GetImage(Component.BookView.Properties.Resources.View32);
            tgiNewView.DynamicButtonDescription.LargeImage.EndInit();
            // Appends the handler to whatever Click delegate the description already holds instead
            // of replacing it.
            tgiNewView.DynamicButtonDescription.Click = tgiNewView.DynamicButtonDescription.Click + new System.Windows.RoutedEventHandler(this.DocumentNewView_Click);
            tGrp.ToolItems.Add(tgiNewView);
            viewManagementToolGroup = new Bible.Module.Common.Plugin.Commands.ToolGroup {Name = Component.BookView.Properties.Resources.ViewManagementToolGroup};
            aStrip.ToolGroups.Add(viewManagementToolGroup);
            viewManagementToolGroup.ToolItems = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.CommandToolItem>();
            foreach (Component.BookView.ViewPlugin.BookViewBase viewPlugin in _viewPlugins) {
                // Each plugin's button routes to ViewTypechanged_Click, which finds the plugin by
                // asking each button whether it contains the sender.
                viewPlugin.ActivatingButton.DynamicButtonDescription.Click = viewPlugin.ActivatingButton.DynamicButtonDescription.Click + new System.Windows.RoutedEventHandler(this.ViewTypechanged_Click);
                tGrp.ToolItems.Add(viewPlugin.ActivatingButton);
            }
            // LOCAL CONFIGURATION
            aStrip.LocalConfiguration = new Bible.Module.Common.Plugin.Configuration.LocalConfigurationDefinition();
            aStrip.LocalConfiguration.DialogTitle = Component.BookView.Properties.Resources.BookViewConfigurationDialogTitle;
            aStrip.LocalConfiguration.HelpText = Component.BookView.Properties.Resources.BookViewConfigurationHelpText;
            aStrip.LocalConfiguration.HelpTitle = Component.BookView.Properties.Resources.BookViewConfigurationHelpTitle;
            // The local configuration dialog requests a 620 by 620 size.
            aStrip.LocalConfiguration.DesiredHeight = 620;
            aStrip.LocalConfiguration.DesiredWidth = 620;
            aStrip.LocalConfiguration.HelpImage = null;
            // The configuration of this strip: the dialog pages are built when the strip is
            // created.
            aStrip.LocalConfiguration.ConfigurationFor = Bible.Module.Common.Plugin.Configuration.ConfigurationForType.CurrentCommandGroup;
            // Reading ConfigurationPages here creates the BookViewConfig page and subscribes its
            // change handler, so BookViewConfiguration must already be loaded.
            aStrip.LocalConfiguration.ConfigurationPages = ConfigurationPages;
            {
                aDisabledStrip = new Bible.Module.Common.Plugin.Commands.CommandStrip {Name = Component.BookView.Properties.Resources.BookViewToolsName, LocationDesiredSequence = 1, LocationDesiredRow = 0};
                _toolStrips.Add(aDisabledStrip);
                aDisabledStrip.ToolGroups = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.Commands.ToolGroup>();
            }
        }

        /// <summary>
        /// Stores the new definition in memory, where Closing will save it. It then pushes it to
        /// the current ViewDocument, whose setter refreshes its containers; other ViewDocuments
        /// keep their earlier definition.
        /// </summary>
        private void configurationControl_DisplayConfigurationChanged(object sender, Component.BookView.Configuration.DisplayConfigurationChangedEventArgs e) {
            BookViewConfiguration.BookViewDefenition = e.Configuraiton;
            _viewDocument.DisplayConfiguration = this.BookViewConfiguration.BookViewDefenition;
        }

        /// <summary>
        /// Acts like a radio group: the plugin whose button contains the sender is checked and
        /// becomes current, and every other button is cleared. If no button matches, all are
        /// cleared and the type stays the same. A document without a current container ignores the
        /// switch.
        /// </summary>
        private void ViewTypechanged_Click(object sender, System.EventArgs e) {
            foreach (Component.BookView.ViewPlugin.BookViewBase viewPlugin in _viewPlugins) {
                if (viewPlugin.ActivatingButton.ContainsControl(sender)) {
                    viewPlugin.ActivatingButton.IsChecked = true;
                    _currentViewType = viewPlugin.GetType();
                    _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
                }
                else {
                    viewPlugin.ActivatingButton.IsChecked = false;
                }
            }
        }

        public void MessengerOpenDocument_OpenDocument(object sender, Bible.Common.Actions.OpenDocumentEventArgs oa) {
            // Only book documents are handled; all other document types are ignored.
            if ((oa.Type == Bible.Common.Actions.DocumentType.Book)) {
                try {
                    // The cast throws for a Book document that is not a BookLocation; the
                    // catch reports it as a message instead of letting it reach the publisher.
                    string bookText = ((Source.BookData.BookLocation)oa.Document).GetBookInfo().Title;
                    // The message is the resource text, a space, then the book title.
                    Bible.Common.Actions.MessengerInfoMessage.SendMessage(this, (Component.BookView.Properties.Resources.OpenMessageText + (" " + bookText)), Bible.Common.Actions.MessageType.info);
                    // Runs before ShowBookText so a container exists to receive the text, provided
                    // the host subscribed to DockPanelShowHide.
                    CreateOrShowHideView(true);
                    if ((_viewDocument != null)) {
                        _viewDocument.ShowBookText(oa);
                    }
                }
                catch (System.Exception ex) {
                    // Any exception in the steps above, including those raised while views render
                    // the text, is reported the same way.
                    Bible.Common.Actions.MessengerInfoMessage.SendExceptionMessage(this, ex);
                }
            }
        }

        /// <summary>
        /// Adds a second container of the current view type to the current document. The new
        /// container becomes current, so CreateOrShowHideView shows it instead of creating another.
        /// Nothing happens when no view plugin is loaded.
        /// </summary>
        private void DocumentCloneCurrentView_Click(object sender, System.EventArgs e) {
            if ((_viewPlugins.Count > 0)) {
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
                // Reapplies the display definition to every container of the document, including
                // the new one.
                _viewDocument.RefreshViews();
            }
        }

        /// <summary>
        /// Starts a new document instead of adding a container. Later opens go only to the new
        /// document, while existing containers keep their old ViewDocument.
        /// </summary>
        private void DocumentNewView_Click(object sender, System.EventArgs e) {
            if ((_viewPlugins.Count > 0)) {
                _viewDocument = new Component.BookView.Objects.ViewDocument();
                // The definition is set before the container is created, so CreateViewContainer
                // hands it to the new view.
                _viewDocument.DisplayConfiguration = this.BookViewConfiguration.BookViewDefenition;
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
            }
        }

        /// <summary>
        /// Returns false after reporting the failure, or true once the file is written.
        /// </summary>
        private bool WriteConfiguration(string filename) {
            // With no view plugin loaded _currentViewType is null and the saved type is kept.
            if ((_currentViewType != null)) {
                this.BookViewConfiguration.DefaultViewType = _currentViewType.ToString();
            }
            try {
                // StreamWriter creates the file or overwrites it, and the using block closes it
                // even if serialization throws.
                using (System.IO.TextWriter writer = new System.IO.StreamWriter(filename)) {
                    // The serializer is built from the runtime type of the configuration object.
                    XmlSerializer serializer = new XmlSerializer(this.BookViewConfiguration.GetType());
                    serializer.Serialize(writer, this.BookViewConfiguration);
                    writer.Flush();
                }
            }
            catch (System.Exception ex) {
                Bible.Common.Actions.MessengerInfoMessage.SendExceptionMessage(this, Component.BookView.Properties.Resources.FailedToSaveConfigMessageText, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any failure, such as a missing file before the first save or unreadable XML, replaces
        /// the configuration with a new default one and sends a message. BookViewConfiguration is
        /// therefore set once this returns.
        /// </summary>
        private void ReadConfiguration(string filename) {
            try {
                using (System.IO.FileStream reader = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                    XmlSerializer deSerializer = new XmlSerializer(typeof(Component.BookView.Configuration.ViewConfiguration));
                    this.BookViewConfiguration = ((Component.BookView.Configuration.ViewConfiguration)(deSerializer.Deserialize(reader)));
                }
            }
            catch (System.Exception ex) {
                this.BookViewConfiguration = new Component.BookView.Configuration.ViewConfiguration();
                Bible.Common.Actions.MessengerInfoMessage.SendExceptionMessage(this, Component.BookView.Properties.Resources.FailedToReadConfigMessageText, ex);
            }
        }

        /// <summary>
        /// Set only by ReadConfiguration. It is read for the display definition and the default
        /// view type, and written to disk by WriteConfiguration.
        /// </summary>
        private Component.BookView.Configuration.ViewConfiguration BookViewConfiguration {
            get;
            set;
        }

        /// <summary>
        /// Collects the supported commands of every container view in the current document only.
        /// Views that do not implement the interface, or that return null, add nothing, and
        /// duplicate commands from several views are all kept.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.CommonCommands.SupportedCommand> CommonCommands {
            get {
                _commonCommands = new System.Collections.ObjectModel.Collection<Bible.Module.Common.Plugin.CommonCommands.SupportedCommand>();
                foreach (Component.BookView.Controls.ViewContainer viewContainer in _viewDocument.ViewContainers) {
                    Bible.Module.Common.Plugin.CommonCommands.ISupportedCommonCommands currentSupported = viewContainer.CurrentView as Bible.Module.Common.Plugin.CommonCommands.ISupportedCommonCommands;
                    if ((currentSupported != null) 
                                && (currentSupported.CommonCommands != null)) {
                        foreach (Bible.Module.Common.Plugin.CommonCommands.SupportedCommand supporedCommand in currentSupported.CommonCommands) {
                            _commonCommands.Add(supporedCommand);
                        }
                    }
                }
                return _commonCommands;
            }
        }
    }
}


namespace Component.BookView.Objects {
    using System;
    using Source.BookData;
    
    
    /// <summary>
    /// Where we would have a bucnh of defined part
    /// </summary>
    public class DisplayTextInfo {
        
        public BookChapter BookChapterToShow {
            get;
            set;
        }
        
        /// <summary>
        /// If there is something to select
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> SomethingToSelect {
            get;
            set;
        }
        
        public string TextToHilight {
            get;
            set;
        }
        
        /// <summary>
        /// No defaults are set, so the chapter, the selection list and the highlight text all start
        /// null.
        /// </summary>
        public DisplayTextInfo() {
        }
    }
}


namespace Component.BookView.Objects {
    using System;
    using Source.BookData;
    
    
    /// <summary>
    /// Arguments to use in the Show Method
    /// </summary>
    public class ViewDisplayArguments {
        
        public System.Collections.ObjectModel.Collection<string> SomethingToSelect {
            get;
            set;
        }
        
        public BookLocation TheBookLocation {
            get;
            set;
        }
        
        /// <summary>
        /// ViewDocument.ShowBookText copies this from the open-document arguments;
        /// RegExSelectionCaseSensitive is not set there and keeps its default of false.
        /// </summary>
        public string RegExTextSelection {
            get;
            set;
        }
        
        public bool RegExSelectionCaseSensitive {
            get;
            set;
        }
        
        public ViewDisplayArguments() {
            // Starts as an empty collection rather than null.
            SomethingToSelect = new System.Collections.ObjectModel.Collection<string>();
        }
        
        /// <summary>
        /// Chains to the parameterless constructor, then replaces its empty list with the given
        /// collection, which may be null.
        /// </summary>
        public ViewDisplayArguments(BookLocation bookLocation, System.Collections.ObjectModel.Collection<string> somethingToSelect) : 
                this() {
            this.TheBookLocation = bookLocation;
            this.SomethingToSelect = somethingToSelect;
        }
    }
}


namespace Component.BookView.Objects {
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using Component.BookView.Configuration;
    using Component.BookView.Controls;
    using Source.BookData;
    
    
    /// <summary>
    /// Provides the objects for this component to show view of the Bible.
    /// </summary>
    public class ViewDocument {
        
        /// <summary>
        /// Last content passed to the views. SwitchViewForCurrentContainer re-shows it, and it is
        /// null until the first ShowBookText.
        /// </summary>
        private ViewDisplayArguments _contentToDisplay;
        
        private BookLocation _bookLaocation;
        
        private Bible.Common.Actions.OpenDocumentEventArgs _openDocArgs;
        
        /// <summary>
        /// Most recently created or activated container, or the fallback chosen by
        /// RemoveViewContainer. Null before the first container and after the last one is removed.
        /// </summary>
        private ViewContainer _currentContainer;
        
        private Component.BookView.Configuration.DisplayConfiguration _displayConfiguration;
        
        /// <summary>
        /// Applied to each new container and on every view switch.
        /// </summary>
        private bool _lineWrap;
        
        public BookLocation CurrentBookLocation{
            get {
                return _bookLaocation;
            }
        }
        
        public Component.BookView.Configuration.DisplayConfiguration DisplayConfiguration{
            get {
                return _displayConfiguration;
            }
            set {
                // Every existing container view receives the new definition at once through
                // RefreshViews.
                _displayConfiguration = value;
                this.RefreshViews();
            }
        }
        
        internal bool LineWrap{
            get {
                return _lineWrap;
            }
            set {
                // Pushed to every existing container view before the value is stored.
                foreach (Component.BookView.Controls.ViewContainer container in this.ViewContainers) {
                    container.CurrentView.LineWrap = value;
                }
                _lineWrap = value;
            }
        }
        
        public Collection<ViewContainer> ViewContainers {
            get;
            private set;
        }
        
        /// <remarks>
        /// Only this Module should create one of these.
        /// </remarks>
        internal ViewDocument() {
            this.ViewContainers = new Collection<ViewContainer>();
        }
        
        /// <summary>
        /// Create a view container, hook up and show any the current criteria text.
        /// </summary>
        /// <param name="useView">The type of view to show in the container</param>
        internal ViewContainer CreateViewContainer(Type useView) {
            // The container keeps this document as its parent and becomes the current one at once.
            _currentContainer = new ViewContainer(this);
            _currentContainer.CurrentViewType = useView;
            // The finally block makes sure EndInit runs even if setting line wrap or the display
            // definition throws.
            try {
                _currentContainer.CurrentView.BeginInit();
                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
            } finally {
                _currentContainer.CurrentView.EndInit();
            }
            // Added to the list only after its view is initialized.
            this.ViewContainers.Add(_currentContainer);
            return _currentContainer;
        }
        
        /// <summary>
        /// Removing a container that is not in the list changes nothing. Example: with containers
        /// A, B and C and C current, removing C leaves A and B with B current; removing A instead
        /// leaves C current.
        /// </summary>
        internal void RemoveViewContainer(ViewContainer contaier) {
            this.ViewContainers.Remove(contaier);
            // When the current container is removed, another remaining one becomes current; after
            // the last one it is cleared so the next open creates a new container.
            if ((_currentContainer == contaier)) {
                _currentContainer = (this.ViewContainers.Count > 0) ? this.ViewContainers[this.ViewContainers.Count - 1] : null;
            }
        }
        
        internal void SetActiveViewContainer(ViewContainer contaier) {
            // A container owned by another ViewDocument is rejected with an ArgumentException.
            if (this.ViewContainers.Contains(contaier)) {
                _currentContainer = contaier;
            }
            else {
                throw new System.ArgumentException(Component.BookView.Properties.Resources.IncorrectContainerError);
            }
        }
        
        /// <summary>
        /// May return null; CreateOrShowHideView then creates a new container.
        /// </summary>
        internal Component.BookView.Controls.ViewContainer GetCurrent() {
            return _currentContainer;
        }
        
        internal void ShowBookText(Bible.Common.Actions.OpenDocumentEventArgs openDocArgs) {
            // Documents that are not a BookLocation are ignored, and the previously shown content
            // is kept.
            BookLocation theBook = (openDocArgs.Document as Source.BookData.BookLocation);
            if ((theBook != null)) {
                _openDocArgs = openDocArgs;
                _bookLaocation = theBook;
                _contentToDisplay = new ViewDisplayArguments();
                _contentToDisplay.TheBookLocation = _bookLaocation;
                _contentToDisplay.RegExTextSelection = openDocArgs.RegExTextSelection;
                Source.BookData.OpenBookDocumentEventArgs args = (openDocArgs as Source.BookData.OpenBookDocumentEventArgs);
                // The selection list is replaced only when the arguments are
                // OpenBookDocumentEventArgs with a non-null list; otherwise it stays empty.
                if (((args != null) 
                            && (args.SomethingToSelect != null))) {
                    _contentToDisplay.SomethingToSelect = args.SomethingToSelect;
                }
                // Every container shows the same content. If its parent has a Title property,
                // found by reflection, that is set to the book title.
                foreach (Component.BookView.Controls.ViewContainer container in this.ViewContainers) {
                    container.CurrentView.ShowBookText(_contentToDisplay);
                    System.Type parentType = container.Parent.GetType();
                    PropertyInfo titleProperty = parentType.GetProperty("Title");
                    if ((titleProperty != null)) {
                        // Null index arguments because Title is set as a plain, non-indexed
                        // property.
                        titleProperty.SetValue(container.Parent, theBook.GetBookInfo().Title, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Ignored when there is no current container. Order matters: the type is changed first so
        /// that line wrap, display definition and content reach the new view.
        /// </summary>
        internal void SwitchViewForCurrentContainer(Type newViewType) {
            if ((_currentContainer != null)) {
                _currentContainer.CurrentViewType = newViewType;
                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
                _currentContainer.CurrentView.ShowBookText(_contentToDisplay);
            }
        }
        
        /// <summary>
        /// Reapplies only the display definition, between BeginInit and EndInit; line wrap and
        /// shown text are left as they are.
        /// </summary>
        internal void RefreshViews() {
            foreach (Component.BookView.Controls.ViewContainer container in this.ViewContainers) {
                container.CurrentView.BeginInit();
                container.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
                container.CurrentView.EndInit();
            }
        }
    }
}
