using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Component.Dictionary.Data;
using Component.Dictionary.Properties;
using Component.Dictionary.DockPanels;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bible.Module.Common.Plugin.Commands;
using System.Windows.Controls;
using System.Windows;
using Source.DictionaryData;

namespace Component.Dictionary
{
    /// <summary>
    /// This class provides entry for Dictionary module. All dictionary proxy classes
    /// should inherit from this class.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        #region Private Fields
        /// <summary>
        /// The same constant names both the toggle button and the docked panel, so the two must
        /// keep the same value.
        /// </summary>
        private const string DICTIONARY_PANEL_NAME = "dictionaryPanelName";
        /// <summary>
        /// The path is built by appending this folder to the application root with no separator
        /// added, so the root string has to end with one.
        /// </summary>
        private const string GLOBALDICTIONARYFOLDER = "Dict";

        private Collection<string> _searchPaths;

        private DictionaryControlWPF _dictionaryPanel;

        private Collection<CommandToolItem> _panelsShowingButtons;
        #endregion // Private Fields

        #region Events
        /// <summary>
        /// Occurs when dock panel should be shown or hidden.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
        #endregion // Events

        #region Plugin Properties
        /// <summary>
        /// Gets name of the plugin module
        /// </summary>
        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        /// <summary>
        /// Gets version of the plugin module
        /// </summary>
        public string ModuleVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Gets author(s) of plugin module
        /// </summary>
        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        /// <summary>
        /// Gets short description of the plugin module
        /// </summary>
        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        /// <summary>
        /// Gets image suitable for use in this plugin module's user interface
        /// </summary> 
        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Resources.Dictionary16); }
        }

        /// <summary>
        /// Gets big image suitable for use in this plugin module's user interface
        /// </summary> 
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Dictionary32); ; }
        }

        /// <summary>
        /// Gets the sequence in which module should be loaded. 
        /// </summary>
        public int LoadSequence
        {
            get { return 200; }
        }

        /// <summary>
        /// Gets command for button(s) that show/hide(s) the view on main window
        /// </summary>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // The collection is built once and then reused. It holds exactly one button, which
                // is the item PanelsVisibilityChange reaches as index 0.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();

                    CommandToolItem item = new CommandToolItem()
                    {
                        DynamicButtonDescription = new ToolButtonDefinition()
                        {
                            Width = 60,
                            ImagePosition = ButtonImagePosition.Top,
                            PartVisibility = ButtonPartVisibility.ImageAndText,
                            IsToggleable = true,
                            Header = Resources.ButtonHeader,
                            UniqueName = DICTIONARY_PANEL_NAME,
                            Image = new Image(),
                            LargeImage = new Image()
                        },
                        ToolTip = Resources.ButtonToolTip,
                    };

                    // Each image source is set between BeginInit and EndInit so the Image is
                    // initialised in one step.
                    item.DynamicButtonDescription.Image.BeginInit();
                    item.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Dictionary16);
                    item.DynamicButtonDescription.Image.EndInit();

                    item.DynamicButtonDescription.LargeImage.BeginInit();
                    item.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Dictionary32);
                    item.DynamicButtonDescription.LargeImage.EndInit();

                    // The toggle button's click is routed to the handler that creates the panel or
                    // shows and hides it.
                    item.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;

                    //Add to panelShowingButtons
                    _panelsShowingButtons.Add(item);
                }
                return _panelsShowingButtons;
            }
        }
        #endregion // Plugin Properties

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleProxy"/> class.
        /// </summary>
        public ModuleProxy ()
        {
            _searchPaths = new Collection<string>();

            //Global path
            string globalPath = CommonFunctions.GetApplicationRootFolder() + string.Format("{0}", GLOBALDICTIONARYFOLDER);
            _searchPaths.Add(globalPath);

            // Subscribing to the static messenger event keeps this instance referenced for as long
            // as that event exists.
            MessengerOpenDocument.OpenDocument +=new OpenDocumentEventHandler(MessengerOpenDocument_OpenDocument);
        }
        #endregion // Constructor

        #region Plugin Methods
        /// <summary>
        /// Called when loading plugin module.
        /// </summary>
        /// <param name="initData">The init data.</param>
        public void Initialize(PluginInitData initData)
        {
        }

        /// <summary>
        /// Called after loading all plugin modules when program is opening.
        /// </summary>
        public void Initialized()
        {
        }

        /// <summary>
        /// Called just before the program closes.
        /// </summary>
        public void Closing()
        {
        }
        #endregion // Plugin Methods

        #region BaseDockPanelProxy Override Methods
        /// <summary>
        /// Requests the show dock panel.
        /// </summary>
        public override void RequestShowPanels()
        {
            // A request from the host always asks for the panel to be visible.
            CreateOrShowHideView(true);
        }

        /// <summary>
        /// Method for panel creation
        /// </summary>
        /// <param name="makeVisible">A value indicating whether panel should be visible or hidden</param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // Only one panel is ever created. Later calls just raise DockPanelShowHide again with
            // the same control.
            if (_dictionaryPanel == null)
            {
                //Get an instance of pane
                _dictionaryPanel = new DictionaryControlWPF();

                // Subscribed inside the null check so the handler is attached once, not on every
                // show or hide.
                _dictionaryPanel.SearchResult += new EntrySearchResultHandler(_dictionaryPanel_SearchResult);

                // NaN means automatic size in WPF, so the panel takes the size its dock host gives
                // it.
                _dictionaryPanel.Height = Double.NaN;
                _dictionaryPanel.Width = Double.NaN;
            }

            // With no subscriber the panel is still created, but nothing shows it.
            if (DockPanelShowHide != null)
            {
                //Try to find image with size which fits to panel tab
                Image tabImage = new Image();
                // A new tab image is built on every call. Stretch.None keeps the small bitmap at
                // its natural size.
                tabImage.BeginInit();
                tabImage.Source = CommonFunctions.GetImage(Resources.Dictionary16);
                tabImage.Stretch = Stretch.None;
                tabImage.EndInit();

                DockPanelShowHide(this, new PanelCreationEventArgs
                    (_dictionaryPanel, makeVisible, Resources.TabName, tabImage, AllowDockType.Right, DICTIONARY_PANEL_NAME));
            }
        }

        /// <summary>
        ///  Method is called when makes panel (from this module) hidden or visible
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="panelName">Name of the panel.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
            //Is dictionary visible?
            _panelsShowingButtons[0].IsChecked = isVisible;
        }
        #endregion // BaseDockPanelProxy Override Methods

        #region Private Methods
        /// <summary>
        /// Handles the OpenDocument event of the document messenger.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Bible.Common.Actions.OpenDocumentEventArgs"/> instance containing the event data.</param>
        private void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs e)
        {
            // This module sends OpenDocument itself whenever an entry is found. Ignoring its own
            // requests stops each found entry from echoing back and reopening.
            if (!sender.Equals(this))
            {
                if (e.Type == Bible.Common.Actions.DocumentType.DictionaryEntry || e.Type == Bible.Common.Actions.DocumentType.Phrase)
                 {
                    // is SearchResultDictionary?
                    if (e is OpenDictionaryDocumentEventArgs && e.Type == Bible.Common.Actions.DocumentType.DictionaryEntry)
                    {
                        // A DictionaryEntry request is only honoured when it comes as
                        // OpenDictionaryDocumentEventArgs. The document is cast with "as", so a
                        // non-DictionaryDocument arrives as null. The panel is created and shown
                        // first, so a request also works before the panel was ever opened.
                        CreateOrShowHideView(true);
                        _dictionaryPanel.OpenDictionaryAndSetEntry(e.Document as DictionaryDocument);
                    }
                    else if (e.Document is string && e.Type == Bible.Common.Actions.DocumentType.Phrase)
                    {
                        // A Phrase request carries the entry as a plain string (a double-clicked word
                        // comes with its trailing space), which is trimmed and wrapped in a DictionaryDocument.
                        CreateOrShowHideView(true);
                        _dictionaryPanel.OpenDictionaryAndSetEntry(new DictionaryDocument(((string)e.Document).Trim()));
                    }
                 }
            }
        }

        /// <summary>
        /// Method is called when button that shows or hides panel is clicked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ButtonShowHideViewPanel_Click (object sender, EventArgs e)
        {
            // The first click creates and shows the panel whatever the button state is.
            if (_dictionaryPanel == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                // The button's IsChecked state, already toggled by the click, decides whether the
                // panel is shown or hidden.
                CommandToolItem item = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(item.IsChecked);
            }
        }

        /// <summary>
        /// Handles the SearchResult event of the _dictionaryPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Component.Dictionary.Data.EntrySearchResultEventArgs"/> instance containing the event data.</param>
        void _dictionaryPanel_SearchResult(object sender, EntrySearchResultEventArgs e)
        {
            if (e.EntryFound)
            {
                // send info message to all subscribers
                MessengerInfoMessage.SendMessage(this,
                    string.Format(Resources.RequestedEntryFoundInDictionaryMessage, e.DictionaryDoc.EntryName, e.DictionaryDoc.DictionaryName),
                    MessageType.info);

                // EntryFound is always true inside this branch, so SendOpenEvent alone decides.
                // The panel always passes true, so every found entry is broadcast, and the sender
                // check in the OpenDocument handler keeps it from coming back.
                if (e.EntryFound && e.SendOpenEvent)
                {
                    // send OpenDocument event to all subscribers
                    MessengerOpenDocument.Open(this, 
                        new OpenDictionaryDocumentEventArgs(e.DictionaryDoc,
                            ModuleName, 
                            e.DictionaryDoc.ToString(), 
                            ModuleImage));
                }
            }
            else
            {
                // send notification about no search result to all subscribers
                MessengerInfoMessage.SendMessage(this,
                    string.Format(Resources.RequestedEntryCouldNoteBeLocatedMessage, e.DictionaryDoc.EntryName),
                    MessageType.error);
            }
        }
        #endregion // Private Methods
    }
}
