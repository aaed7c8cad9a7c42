/*
 * Plugs the user comments feature into the host application: it reports the module's name,
 * version, author, description and icons, supplies a toggle button, and hosts the comments panel
 * through the DockPanelShowHide event. The panel is built lazily by CreateOrShowHideView and kept
 * in _userCommentsPanel; document-opening messages and active-document changes are forwarded to
 * its ShowCommentFor only once it exists. The host's Save, Save As and Print commands act on the
 * panel's editor and are enabled only while that editor is enabled. Closing saves the comment
 * being edited.
 */
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.CommonCommands;
using Component.UserComments.DockPanels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Source.BibleData;
namespace Component.UserComments
{
    /// <summary>
    /// This is the proxy for the user comments module. Provides access to the outside world to use this
    /// module.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, ISupportedCommonCommands
    {
        #region IPluginInfo Members
        /// <summary>
        /// Unique panel name that links the toggle button, the DockPanelShowHide request and the
        /// PanelsVisibilityChange notifications.
        /// </summary>
        private const string USERCOMMENTS_PANEL_NAME = "userCommentsPanelName";

        /// <summary>
        /// Created lazily by CreateOrShowHideView; until then, document events and Closing do
        /// nothing, because each checks it for null.
        /// </summary>
        UserCommentsPanel _userCommentsPanel;
        /// <summary>
        /// To the the name.
        /// </summary>
        /// <value>To the the name.</value>
        public string ModuleName
        {
            get { return Properties.Resources.ModuleName; }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public string ModuleVersion
        {
            get 
            {
                // Reports the version of the assembly that holds this type.
                var c = GetType();

                return c.Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets the author.
        /// </summary>
        /// <value>The author.</value>
        public string Author
        {
            get { return Properties.Resources.ModuleAuthor; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get{return Properties.Resources.ModuleDescription; }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public BitmapImage ModuleImage {get { return CommonFunctions.GetImage(Properties.Resources.UserComment16); } }

        /// <summary>
        /// Gets the image big.
        /// </summary>
        /// <value>The image big.</value>
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Properties.Resources.UserComment32); }
        }

        /// <summary>
        /// Gets the load sequence.
        /// </summary>
        /// <value>The load sequence.</value>
        public int LoadSequence
        {
            get { return 1700; }
        }

        Collection<CommandToolItem> _panelsShowingButtons;
        /// <summary>
        /// Gets the panel showing buttons.
        /// </summary>
        /// <value>The panel showing buttons.</value>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get 
            {
                // Built on first read and cached, so the host and PanelsVisibilityChange work with
                // the same button instance.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();
                    CommandToolItem button = new CommandToolItem();
                    button.DynamicButtonDescription = new ToolButtonDefinition();
                    button.DynamicButtonDescription.Width = 50;
                    button.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Right;
                    button.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    // The button toggles; its IsChecked state is what
                    // ButtonShowHideViewPanel_Click later uses as the requested visibility.
                    button.DynamicButtonDescription.IsToggleable = true;
                    button.DynamicButtonDescription.Header = Properties.Resources.ButtonHeader;
                    button.ToolTip = Properties.Resources.ButtonToolTip;
                    // Matches USERCOMMENTS_PANEL_NAME so that PanelsVisibilityChange can find this
                    // button by name.
                    button.DynamicButtonDescription.UniqueName = USERCOMMENTS_PANEL_NAME;
                    button.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
                    button.DynamicButtonDescription.Image.BeginInit();
                    button.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.UserComment16);
                    button.DynamicButtonDescription.Image.EndInit();
                    button.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    button.DynamicButtonDescription.LargeImage.BeginInit();
                    button.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.UserComment32);
                    button.DynamicButtonDescription.LargeImage.EndInit();
                    button.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;
                    _panelsShowingButtons.Add(button);
                }

                return _panelsShowingButtons;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleProxy"/> class.
        /// </summary>
        public ModuleProxy()
        {
            // The handler is attached for the life of the proxy, but ignores events until the
            // panel exists.
            MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(MessengerOpenDocument_OpenDocument);
        }

        #region IPluginModule Members
        /// <summary>
        /// Closings this instance.
        /// </summary>
        public void Closing()
        {
            // The comment being edited is otherwise saved only when another document is shown.
            if (_userCommentsPanel != null)
            {
                _userCommentsPanel.SaveCurrentComment();
            }
        }

        /// <summary>
        /// Initializes the specified init data.
        /// </summary>
        /// <param name="initData">The init data.</param>
        public void Initialize(PluginInitData initData)
        {
        }

        public void Initialized()
        {
        }
        #endregion

        /// <summary>
        /// Requests to show this 'module window'.
        /// </summary>
        public override void RequestShowPanels()
        {
            // Always asks for the panel to be shown, creating it on first use.
            CreateOrShowHideView(true);
        }

        public override void ActiveDocumentChange(object document, bool isActive)
        {
            // Only VerseNumber documents are forwarded, and only while the settings hold a
            // SelectedBibles entry with at least one Bible.
            if (document != null && _userCommentsPanel != null)
            {
                VerseNumber verseLocation = document as VerseNumber;
                if ((verseLocation != null) &&
                    Bible.Common.Data.SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
                {
                    Collection<BibleInfo> bibles = (Collection<BibleInfo>)Bible.Common.Data.SettingsBucket.DataBucket["SelectedBibles"];
                    // The separator and the first selected Bible's book names shape the location
                    // name shown above the editor.
                    string seperator = (string)Bible.Common.Data.SettingsBucket.DataBucket["ChapterVerseSeparator"];
                    if (bibles.Count > 0)
                    {
                        _userCommentsPanel.ShowCommentFor(document, DocumentType.Bible, verseLocation.ToString(bibles[0].BibleBooks, false, seperator), isActive);
                    }
                }
            }
        }

        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
            // Notifications for other panels are ignored; for this one, the toggle button is set
            // to match the real visibility, so closing the dock panel unchecks it.
            if (USERCOMMENTS_PANEL_NAME.Equals(panelName))
            {
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (button != null)
                {
                    button.IsChecked = isVisible;
                }
            }
        }

        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
        /// <summary>
        /// Creates the or show/hide view.
        /// </summary>
        /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // The panel is created once and reused; NaN width and height let it size automatically
            // inside its dock host.
            if (_userCommentsPanel == null)
            {
                _userCommentsPanel = new UserCommentsPanel();
                _userCommentsPanel.Height = Double.NaN;
                _userCommentsPanel.Width = Double.NaN;
            }

            // Without a subscriber, the panel is still created but not shown anywhere.
            if (DockPanelShowHide != null)
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Properties.Resources.UserComment16);
                image.Stretch = System.Windows.Media.Stretch.None;
                image.EndInit();
                // The host receives the panel, the visibility wish, the tab caption and icon,
                // bottom docking and the unique panel name.
                DockPanelShowHide(this, new PanelCreationEventArgs(_userCommentsPanel, makeVisible, Properties.Resources.TabName, image, AllowDockType.Bottom, USERCOMMENTS_PANEL_NAME));
            }
        }

        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
        {
            // Events that arrive before the panel exists are dropped, so no comment loads until
            // the panel has been shown once.
            if (oa != null && _userCommentsPanel != null)
            {
                if (oa.Type == DocumentType.Bible)
                {
                    // A Bible event whose document is not a VerseNumber is ignored; the display
                    // name comes from VerseNumber.ToString(false) rather than from the event.
                    VerseNumber verseLocation = oa.Document as VerseNumber;
                    if (verseLocation != null)
                    {
                        _userCommentsPanel.ShowCommentFor(verseLocation, DocumentType.Bible, verseLocation.ToString(false), true);
                    }
                }
                else
                {
                    // Other document kinds pass the event's document and name straight through.
                    _userCommentsPanel.ShowCommentFor(oa.Document, oa.Type, oa.Name, true);
                }
            }
        }

        /// <summary>
        /// Buttons the show hide view panel_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // The first click only creates and shows the panel; later clicks use the checked state
            // of the button that contains the sender, so a checked button shows the panel and an
            // unchecked one hides it.
            if (_userCommentsPanel == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(button.IsChecked);
            }
        }

        #region ISupportedCommonCommands Members

        /// <summary>
        /// Gets the common commands supported by this instance.
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                // Built once. Save and SaveAs share one callback, so both produce the same
                // response for the single editor.
                if (_commonCommands == null)
                {
                    _commonCommands = new Collection<SupportedCommand>();
                    SupportedCommand cmd = new SupportedCommand();
                    cmd.SupportedCommandType = CommandType.Save;
                    // All three commands share QueryEnableCommmand, so they are enabled and
                    // disabled together.
                    cmd.QueryEnableCommmand = QueryEnableCommmand;
                    cmd.ExecuteCommand = SaveCallbackFunction;
                    _commonCommands.Add(cmd);

                    cmd = new SupportedCommand();
                    cmd.SupportedCommandType = CommandType.SaveAs;
                    cmd.QueryEnableCommmand = QueryEnableCommmand;
                    cmd.ExecuteCommand = SaveCallbackFunction;
                    _commonCommands.Add(cmd);

                    cmd = new SupportedCommand();
                    cmd.SupportedCommandType = CommandType.Print;
                    cmd.QueryEnableCommmand = QueryEnableCommmand;
                    cmd.ExecuteCommand = PrintCallbackFunction;
                    _commonCommands.Add(cmd);
                }
                return _commonCommands;
            }
        }
        Collection<SupportedCommand> _commonCommands;
        /// <summary>
        /// Saves the callback function.
        /// </summary>
        /// <returns></returns>
        private ExecuteCommandResponse SaveCallbackFunction()
        {
            // Hands the editor to the host as rich-text content, suggesting the DefaultFileName
            // resource with ".rtf" appended as the file name.
            return new ExecuteCommandResponse(true, _userCommentsPanel.CommentWindow, ContentType.RtfControl, Properties.Resources.DefaultFileName + ".rtf");
        }

        /// <summary>
        /// Print the callback function.
        /// </summary>
        /// <returns></returns>
        private ExecuteCommandResponse PrintCallbackFunction()
        {
            // Print passes the editor's own FileName instead of the default name used for saving.
            return new ExecuteCommandResponse(true, _userCommentsPanel.CommentWindow, ContentType.RtfControl, _userCommentsPanel.CommentWindow.FileName);
        }

        /// <summary>
        /// Queries the enable command.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private bool QueryEnableCommmand(CommandType type)
        {
            // With no panel yet, every command is disabled; the editor itself is disabled when no
            // document is shown or a whole book is selected.
            if (_userCommentsPanel != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.SaveAs:
                    case CommandType.Print:
                        return _userCommentsPanel.CommentWindow.IsEnabled;
                }
            }

            // Any other command type is reported as disabled.
            return false;
        }
        #endregion
    }
}
