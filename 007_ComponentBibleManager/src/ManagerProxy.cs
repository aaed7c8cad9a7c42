/*
 * Plugin entry point for the bible manager. It exposes module info, a toggle button that shows or
 * hides the book explorer panel, and a toolbar button that opens the translation picker. The
 * constructor loads the XML configuration, resolves the stored bible codes into _selectedBibles
 * and publishes that list in the shared settings bucket under "SelectedBibles". Changes to that
 * key then set the explorer's current bible. The explorer is created lazily on first show, and its
 * item clicks are forwarded as open-document messages. Closing writes the codes of the selected
 * bibles back to the user settings file.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

using Component.BibleManager.DockPanel;
using Component.BibleManager.Events;
using Bible.Common.Actions;
using Source.BibleData;
using Bible.Common;
using Component.BibleManager.Data;
using Component.BibleManager.Forms;
using Bible.Common.Resource;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

namespace Component.BibleManager
{
    public class ManagerProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands
    {
        /// <summary>
        /// Unique name shared by the panel and its toggle button; PanelsVisibilityChange matches on
        /// it to keep the button's checked state in step with the panel.
        /// </summary>
        private const string BIBLEMANAGER_PANEL_NAME = "bibleManagerPanelName";
        private const string BIBLEMANAGER_SELECT_TRANS = "bibleManagerSelectTranslation";

        /// <summary>
        /// Looked up first in the user local settings folder, then in the application root; always
        /// written to the user folder.
        /// </summary>
        private const string CONFIGFILENAME = "Component.BibleManager.xml";

        /// <summary>
        /// Refilled in place by CheckSelectedBiblesFromConfiguration or replaced through the
        /// SelectedBibles setter; both paths hand it to the settings bucket.
        /// </summary>
        Collection<BibleInfo> _selectedBibles;
        /// <summary>
        /// Created only on first show by CreateOrShowHideView; null until then, and the event
        /// handlers check for that.
        /// </summary>
        BibleBooksExplorer BibleExplorer;
        private VerseNumber _currentVerse;
        private Collection<CommandToolItem> _panelsShowingButtons;
        private Collection<CommandStrip> _toolStrips;

        /// <summary>
        /// Set in Initialize; used as the owner of the bible selection dialog.
        /// </summary>
        private Window _mainAppWindow;

        #region ModuleInterface

        public string ModuleName
        {
            get { return Properties.Resources.ModuleName; }
        }
        public string ModuleVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }
        public string Author
        {
            get { return Properties.Resources.ModuleAuthor; }
        }
        public string Description
        {
            get { return Properties.Resources.ModuleDescription; }
        }
        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Properties.Resources.Book16); }
        }
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Properties.Resources.Book32); }
        }

        public int LoadSequence
        {
            get { return -1000000; }
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Assigned by ReadConfiguration on each of its paths: a deserialized file, or a new
        /// default instance when no file exists or reading fails.
        /// </summary>
        public Configuration BibleManagerConfiguration { get; set; }

        #endregion

        #region Bible managment
        public Collection<BibleInfo> SelectedBibles
        {
            get { return _selectedBibles; }
            set
            {
                _selectedBibles = value;
                // The key matches the one DataBucket_SettingsBucketChanged listens for.
                CommonFunctions.SetObjectIntoSettingsBucket("SelectedBibles", _selectedBibles);
            }
        }
        #endregion

        #region Buttons and THE menu
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // Built on first read and cached, so later reads return the same button objects
                // and their IsChecked state carries over.
                if(_panelsShowingButtons ==null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>(); 

                    CommandToolItem buttonShowPanel = new CommandToolItem();
                    buttonShowPanel.DynamicButtonDescription = new ToolButtonDefinition();
                    buttonShowPanel.DynamicButtonDescription.Width = 50;
                    buttonShowPanel.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    buttonShowPanel.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    
                    buttonShowPanel.DynamicButtonDescription.IsToggleable = true; // true for a check box 
                    buttonShowPanel.DynamicButtonDescription.Header = Properties.Resources.ButtonHeader;
                    buttonShowPanel.ToolTip = Properties.Resources.ButtonHeaderTooltip;
                    // The unique name is how PanelsVisibilityChange finds this button again.
                    buttonShowPanel.DynamicButtonDescription.UniqueName = BIBLEMANAGER_PANEL_NAME;
                    buttonShowPanel.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
                    buttonShowPanel.DynamicButtonDescription.Image.BeginInit();
                    buttonShowPanel.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.Book16);
                    buttonShowPanel.DynamicButtonDescription.Image.EndInit(); 

                    buttonShowPanel.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    buttonShowPanel.DynamicButtonDescription.LargeImage.BeginInit();
                    buttonShowPanel.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.Book32);
                    buttonShowPanel.DynamicButtonDescription.LargeImage.EndInit();
                    // Clicking toggles the explorer panel through ButtonShowHideViewPanel_Click.
                    buttonShowPanel.DynamicButtonDescription.Click = new RoutedEventHandler(ButtonShowHideViewPanel_Click);
                    _panelsShowingButtons.Add(buttonShowPanel); 
                }
                return _panelsShowingButtons;
            }
        }
        public Collection<CommandStrip> ToolStrips
        {
            get { return _toolStrips; }
        }
        /// <summary>
        /// Builds one toolbar holding one group with the translation selection button; called from
        /// the constructor, which fills ToolStrips.
        /// </summary>
        void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();
            CommandStrip toolStrip = new CommandStrip();
            toolStrip.Name = Properties.Resources.BibleManagerToolbarHeader;
            toolStrip.LocationDesiredSequence = 1;
            toolStrip.LocationDesiredRow = 0;
            // The strip is added before its groups are filled; the collection holds the same
            // object, so the later settings still show up.
            _toolStrips.Add(toolStrip);
            toolStrip.ToolGroupType = ToolGroupType.Bible;
            
            toolStrip.ToolGroups = new Collection<ToolGroup>();
            ToolGroup tgBibleTranslations = new ToolGroup() { Name = Properties.Resources.BibleManagerVersionSelectionGroup };
            toolStrip.ToolGroups.Add(tgBibleTranslations);

            tgBibleTranslations.ToolItems = new Collection<CommandToolItem>();
            CommandToolItem ctiSelectTranslation = new CommandToolItem();
            ctiSelectTranslation.DynamicButtonDescription = new ToolButtonDefinition();
            ctiSelectTranslation.DynamicButtonDescription.Width = 50;
            ctiSelectTranslation.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
            ctiSelectTranslation.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
            
            ctiSelectTranslation.DynamicButtonDescription.IsToggleable = false;
            ctiSelectTranslation.DynamicButtonDescription.Header = Properties.Resources.SelectBibles;
            ctiSelectTranslation.ToolTip = Properties.Resources.SelectBiblesButtonHeader;

            ctiSelectTranslation.DynamicButtonDescription.UniqueName = BIBLEMANAGER_SELECT_TRANS;
            ctiSelectTranslation.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
            ctiSelectTranslation.DynamicButtonDescription.Image.BeginInit();
            ctiSelectTranslation.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.SelectTranslation16);
            ctiSelectTranslation.DynamicButtonDescription.Image.EndInit();

            ctiSelectTranslation.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            ctiSelectTranslation.DynamicButtonDescription.LargeImage.BeginInit();
            ctiSelectTranslation.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.SelectTranslation32);
            ctiSelectTranslation.DynamicButtonDescription.LargeImage.EndInit();
            // Opens the bible selection dialog.
            ctiSelectTranslation.DynamicButtonDescription.Click = new RoutedEventHandler(SelectBibles_Click);
            tgBibleTranslations.ToolItems.Add(ctiSelectTranslation);
        }

        #endregion 
        
        // Constructor
        public ManagerProxy()
        {
            // Must exist before ReadConfiguration, which clears and fills it.
            _selectedBibles = new Collection<BibleInfo>();

            // Loads BibleManagerConfiguration before anything reads it, such as
            // CreateOrShowHideView.
            ReadConfiguration();

            // Open requests from other modules select the matching node in the explorer.
            MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(OpenDocument);
 
            CreateToolStrips();
            // Changes to the "SelectedBibles" entry update which bible the explorer shows.
            Bible.Common.Data.SettingsBucket.DataBucket.SettingsBucketChanged += new Bible.Common.Data.SettingsBucketChangedHandler(DataBucket_SettingsBucketChanged);

            // A change to an available bible that is currently selected re-resolves the selection.
            BibleInfo.AvailableResourcesChanged += new AvailableResourcesChangedEventHandler(BibleInfo_AvailableResourcesChanged); 
        }

        void BibleInfo_AvailableResourcesChanged(ResourcesChangedEventArgs e)
        {
            // Only bible resources matter; other resource types cast to null and are ignored.
            BibleInfo changedResource = e.Resource as BibleInfo;
            // Acts only when the changed bible's source path matches, ignoring case, one that is
            // already selected.
            if ((changedResource != null) &&
                (SelectedBibles != null && SelectedBibles.Count != 0) &&
                SelectedBibles.FirstOrDefault(b => b.SourcePath.Equals(changedResource.SourcePath, StringComparison.CurrentCultureIgnoreCase)) != null)
                {
                    // Copies the current selection into the configuration as codes, then resolves
                    // them again, so the list holds the BibleInfo objects found by a new search.
                    BibleManagerConfiguration.SelectedBibles.Clear();
                    foreach (BibleInfo bb in _selectedBibles)
                    {
                        BibleManagerConfiguration.SelectedBibles.Add(bb.Code);
                    }

                    CheckSelectedBiblesFromConfiguration();
                }
        }

        void DataBucket_SettingsBucketChanged(object sender, Bible.Common.Data.SettingsBucketChangedEvantArgs e)
        {
            // Only the selection key is handled; the explorer shows the first selected bible, or
            // none when the list is empty.
            if (e.Key == "SelectedBibles")
            {
                if (BibleExplorer != null)
                {
                    // Reads the selection back through BibleInfo.GetSelectedBibles, not through
                    // the local field.
                    Collection<BibleInfo> bibles = BibleInfo.GetSelectedBibles();
                    if (bibles.Count > 0)
                    {
                        BibleExplorer.CurrentBible = bibles[0];

                    }
                    else
                    {
                        BibleExplorer.CurrentBible = null; 
                    }
                }
            }
        }

        // BEGIN: particular implementations 
        public void OpenDocument(object sender, OpenDocumentEventArgs oa)
        {
            // Skips requests this module sent itself, as BibleExplorer_ShowBibleItem does, so an
            // explorer click does not loop back into SelectNode.
            if (sender != this && oa.Type == DocumentType.Bible)
            {
                VerseNumber vn = oa.Document as VerseNumber;
                // Only verse numbers can be selected; other payloads are skipped, and so is a
                // request made before the explorer exists.
                if (vn != null && BibleExplorer != null)
                {
                    BibleExplorer.SelectNode((VerseNumber)oa.Document);
                }
            }
        }

        /// <summary>
        /// Show chosen bible text 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BibleExplorer_ShowBibleItem(object sender, ShowBibleBooksEventArgs e)
        {
            // Nothing is sent when no receiver is registered for open-document messages.
            if (MessengerOpenDocument.MessageReceiverExist)
            {
                if (SelectedBibles != null)
                {
                    
                    _currentVerse = e.CurrentCode;

                    // Caption used when no bible is selected.
                    string linkedCaption = "??";
                    if (SelectedBibles.Count()>0)
                    {
                        MessengerInfoMessage.SendMessage(this, System.String.Format(Properties.Resources.OpenBibleLocationText, e.CurrentCode.ToString(false)), Bible.Common.Actions.MessageType.info); 
                        // Caption is the first selected bible's title, a comma and the verse text;
                        // title T and verse text V give "T, V".
                        linkedCaption = String.Format("{0}, {1}", SelectedBibles[0].Title, e.CurrentCode.ToString(false)); 
                    }
                    else
                    {
                        MessengerInfoMessage.SendMessage(this, System.String.Format(Properties.Resources.OpenBibleLocationText, ""), Bible.Common.Actions.MessageType.info); 
                    }

                    // for those who understand only biblemanager and case no one receives this event :) 
                    MessengerOpenDocument.Open(this, new OpenBibleDocumentEventArgs(e.CurrentCode, ModuleName,
                            DocumentType.Bible, linkedCaption, ModuleImage));
                }
            }
        }
        // select Bibles window
        private void SelectBibles_Click(object sender, EventArgs e)
        {
            // The dialog gets all available bibles plus the current selection.
            FrmBiblesSelection wndBiblesSelection = new FrmBiblesSelection();
            wndBiblesSelection.Owner = this._mainAppWindow;
            wndBiblesSelection.AvailableBibles = BibleInfo.FindAvailableBibles();
            wndBiblesSelection.SelectedBibles = SelectedBibles;
            var res = wndBiblesSelection.ShowDialog(); 
            // Only a true result replaces the selection; cancel or a null result leaves it
            // unchanged.
            if (res != null && (bool)res == true)
            {
                // Goes through the setter, so the new list also reaches the settings bucket.
                SelectedBibles = wndBiblesSelection.SelectedBibles;    
            }
           
        }


        // Command handler for "Panels Showing Button"
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            if (BibleExplorer == null) // never shown before 
            {
                CreateOrShowHideView(true);
            }
            else
            {
                // On later clicks the panel follows the toggle's checked state, found by which
                // tool item contains the clicked control.
                CommandToolItem toolItem = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(toolItem.IsChecked);
            }
        }

        void BibleExplorer_Disposed(object sender, EventArgs e)
        {
        }
        #region public override methods

        /// <summary>
        ///  SAVE configuration   
        /// </summary>
        public void Closing()
        {
            // Always writes to the user folder, even when the configuration was read from the
            // application root.
            string appRoot = CommonFunctions.GetUserLocalSettingsFolder();
            WriteConfiguration(Path.Combine(appRoot, CONFIGFILENAME));

        }


        public void Initialize(PluginInitData initData)
        {
            _mainAppWindow = initData.MainApplication;
        }

        public void Initialized()
        {
        }

        public override void RequestShowPanels()
        {
            // A host request always asks for the panel to be shown, creating the explorer if
            // needed.
            CreateOrShowHideView(true); 
        }

        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
            if (BIBLEMANAGER_PANEL_NAME.Equals(panelName))
            {
                // Finds the toggle by its unique name and mirrors the panel's visibility onto it,
                // so a panel hidden from elsewhere unchecks the button.
                CommandToolItem toolItem = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (toolItem != null)
                {
                    toolItem.IsChecked = isVisible;
                }
            }
        }
        #endregion


        #region private methods

        /// <summary>
        /// Create Bible Explorer of show it if it already created 
        /// </summary>
        /// <param name="makeVisible"></param>
        void CreateOrShowHideView(bool makeVisible)
        {
            if (BibleExplorer == null)
            {
                BibleExplorer = new BibleBooksExplorer();
                // Passes the saved explorer settings and the first selected bible, or null when
                // none is selected.
                BibleExplorer.SetExplorerConfiguration(BibleManagerConfiguration.ExplorerConfiguration, (_selectedBibles.Count() > 0) ? _selectedBibles[0] : null);
                BibleExplorer.ShowBibleItem += new ShowBibleBooksEventHandler(BibleExplorer_ShowBibleItem);
                // In WPF, NaN width and height mean automatic sizing, leaving the size to the dock
                // host.
                BibleExplorer.Height = double.NaN;
                BibleExplorer.Width = double.NaN;
            }

            // With no subscriber, the explorer is created but not shown.
            if (DockPanelShowHide != null)
            {
                var image = new System.Windows.Controls.Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Properties.Resources.Book16);
                image.Stretch = Stretch.None;

                image.EndInit(); 

                // The same explorer instance is passed each time, with makeVisible choosing show
                // or hide and the panel allowed to dock on the left.
                DockPanelShowHide.Invoke(this, new PanelCreationEventArgs((Control)BibleExplorer, makeVisible, Properties.Resources.TabName, image, AllowDockType.Left, 
                    BIBLEMANAGER_PANEL_NAME));
            }
        }

        #endregion 

        #region configuration

        public bool WriteConfiguration(string filename)
        {
            // Turns the resolved bibles back into codes, so the file stores only codes.
            BibleManagerConfiguration.SelectedBibles.Clear();
            foreach (BibleInfo bb in _selectedBibles)
            {
                BibleManagerConfiguration.SelectedBibles.Add(bb.Code); 
            }

            TextWriter writer = null;
            try
            {
                var serializer = new XmlSerializer(BibleManagerConfiguration.GetType());
                // StreamWriter replaces any existing file at this path.
                writer = new StreamWriter(filename);
                serializer.Serialize(writer, BibleManagerConfiguration);
                writer.Flush();
            }
            catch (Exception ex)
            {
                // Failures are reported as a message and return false rather than being rethrown;
                // the finally block still closes the writer.
                MessengerInfoMessage.SendExceptionMessage(this, Properties.Resources.FailedToSaveConfigError, ex);
                return false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
            return true;

        }

        public void ReadConfiguration()
        {
            string filename = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGFILENAME);
            // User folder first, then the application root; when neither file exists, defaults are
            // used.
            if (!File.Exists(filename))
            {
                filename = Path.Combine(CommonFunctions.GetApplicationRootFolder(), CONFIGFILENAME);
                if (!File.Exists(filename))
                {
                    // Publishes the still empty list, so readers of "SelectedBibles" find an
                    // entry.
                    Bible.Common.Data.SettingsBucket.DataBucket.Add("SelectedBibles", _selectedBibles);
                    MessengerInfoMessage.SendMessage(this, "No configuration file found"); 
                    BibleManagerConfiguration = new Configuration(); 
                    return; 
                }
            }

            FileStream reader = null;
            try
            {
                var serializer = new XmlSerializer(typeof(Configuration));
                reader = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BibleManagerConfiguration = (Configuration)serializer.Deserialize(reader);
                // Codes are resolved only after a successful read; on any failure the
                // configuration falls back to a new default instance.
                CheckSelectedBiblesFromConfiguration(); 
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this, Properties.Resources.FailedToReadConfigError, ex);
                BibleManagerConfiguration = new Configuration(); 

            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        private void CheckSelectedBiblesFromConfiguration()
        {
            // Rebuilds the list from scratch, so codes with no available bible are dropped.
            _selectedBibles.Clear();
            var bibles =  BibleInfo.FindAvailableBibles();
            if (bibles != null)
            {
                // Order follows the stored codes, and each available bible whose code matches is
                // added; with codes A and B where only B is available, the list gets one entry.
                foreach (string code in BibleManagerConfiguration.SelectedBibles)
                {
                    foreach (BibleInfo bible in bibles)
                    {
                        if (bible.Code == code)
                        {
                            foreach (BibleBook bb in bible.BibleBooks)
                            {
                                // Points each book back at its owning bible before the bible joins
                                // the selection.
                                bb.Bible = bible;
                            } 
                            _selectedBibles.Add(bible); 
                        }
                    }
 
                }
            }
            // Publishes the rebuilt list under the key that DataBucket_SettingsBucketChanged
            // handles.
            Bible.Common.Data.SettingsBucket.DataBucket.Add("SelectedBibles", _selectedBibles);
 
        }
        #endregion




        /// <summary>
        /// Raised by CreateOrShowHideView to ask the host to show or hide the explorer panel.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
    }
}
