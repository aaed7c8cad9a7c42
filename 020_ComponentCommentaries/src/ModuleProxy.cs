/*
 * Plugs the commentaries panel into the host application. The host reads module details and the
 * single toolbar toggle from PanelShowingButtons. The panel is created lazily by
 * CreateOrShowHideView and handed to the host through the DockPanelShowHide event. Active document
 * changes and open-document messages for Bible, text range and book documents are forwarded to the
 * panel once it exists. The host reports panel visibility back, so the toggle's checked state
 * follows it.
 */
namespace Component.Commentaries
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Bible.Common;
    using Bible.Common.Actions;
    using Bible.Module.Common.Plugin;
    using Bible.Module.Common.Plugin.Commands;

    using Properties;

    /// <summary>
    /// Brings access to the Commentaries module to other modules of the application
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        /// <summary>
        /// Ties the toolbar button to the docked panel; PanelsVisibilityChange compares reported
        /// panel names against it.
        /// </summary>
        private const string COMMENTARIES_PANEL_NAME = "commentariesPanelName";

        /// <summary>
        /// The Commentaries panel displaying a commentary for given documents
        /// </summary>
        private DockPanels.CommentariesPanel _commentariessPanel;

        /// <summary>
        /// Built on the first read of PanelShowingButtons; PanelsVisibilityChange and the click
        /// handler use the field directly, so that property must have been read before they run.
        /// </summary>
        private Collection<CommandToolItem> _panelsShowingButtons;

        #region Plugin Members

        #region IModuleInfo Members

        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            // Taken from the assembly that contains this class.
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
            get { return CommonFunctions.GetImage(Resources.Commentaries16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Commentaries32); }
        }

        public int LoadSequence
        {
            get { return 1500; }
        }

        #endregion

        #region IPluginModule Members

        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        /// <summary>
        /// The first read builds one toggleable button, 50 wide, with its image above the text and
        /// small and large icons, wired to ButtonShowHideViewPanel_Click; later reads return the
        /// same collection.
        /// </summary>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                if (this._panelsShowingButtons == null)
                {
                    this._panelsShowingButtons = new Collection<CommandToolItem>();
                    CommandToolItem commentariesPanelShowingButton = new CommandToolItem();

                    commentariesPanelShowingButton.DynamicButtonDescription = new ToolButtonDefinition();
                    commentariesPanelShowingButton.DynamicButtonDescription.Width = 50;
                    commentariesPanelShowingButton.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
                    commentariesPanelShowingButton.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    commentariesPanelShowingButton.DynamicButtonDescription.IsToggleable = true;
                    commentariesPanelShowingButton.DynamicButtonDescription.Header = Resources.ButtonHeader;
                    commentariesPanelShowingButton.ToolTip = Resources.ButtonToolTip;
                    commentariesPanelShowingButton.DynamicButtonDescription.UniqueName = COMMENTARIES_PANEL_NAME;
                    commentariesPanelShowingButton.DynamicButtonDescription.Image = new Image();
                    commentariesPanelShowingButton.DynamicButtonDescription.Image.BeginInit();
                    commentariesPanelShowingButton.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Commentaries16);
                    commentariesPanelShowingButton.DynamicButtonDescription.Image.EndInit();
                    commentariesPanelShowingButton.DynamicButtonDescription.LargeImage = new Image();
                    commentariesPanelShowingButton.DynamicButtonDescription.LargeImage.BeginInit();
                    commentariesPanelShowingButton.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Commentaries32);
                    commentariesPanelShowingButton.DynamicButtonDescription.LargeImage.EndInit();
                    commentariesPanelShowingButton.DynamicButtonDescription.Click = new RoutedEventHandler(ButtonShowHideViewPanel_Click);
                    this._panelsShowingButtons.Add(commentariesPanelShowingButton);
                }

                return this._panelsShowingButtons;
            }
        }

        public ModuleProxy()
        {
            // Open-document messages that arrive before the panel is created are dropped by the
            // handler.
            MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(this.MessengerOpenDocument_OpenDocument);
        }

        public void Closing()
        {
        }

        public void Initialize(PluginInitData initData)
        {
        }

        public void Initialized()
        {
        }

        public override void RequestShowPanels()
        {
            // Create the Commentaries panel view and show it
            this.CreateOrShowHideView(true);
        }

        public override void ActiveDocumentChange(object document, bool isActive)
        {
            // Changes arriving before the panel exists are ignored, so a new panel shows nothing
            // until the next change.
            if (document != null && this._commentariessPanel != null)
            {
                this._commentariessPanel.ShowCommentFor(document, isActive);
            }
        }

        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
            // Only reports for this module's panel update the toggle, keeping its checked state in
            // step with whether the host shows the panel.
            if (COMMENTARIES_PANEL_NAME.Equals(panelName))
            {
                CommandToolItem item = this._panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (item != null)
                {
                    item.IsChecked = isVisible;
                }
            }
        }

        /// <summary>
        /// Creates the Commentaries panel object if needed and asks for it to be shown or hidden.
        /// </summary>
        /// <param name="makeVisible">
        /// A <see cref="System.Boolean"/> true if the Commentaries panel will be made visible.
        /// </param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            if (this._commentariessPanel == null)
            {
                this._commentariessPanel = new DockPanels.CommentariesPanel();
                // NaN leaves the size unset, so the dock host lays out the panel.
                this._commentariessPanel.Height = double.NaN;
                this._commentariessPanel.Width = double.NaN;
            }

            // Without a subscriber the panel is created but never shown.
            if (this.DockPanelShowHide != null)
            {
                Image commentariesImg = new Image();
                commentariesImg.BeginInit();
                commentariesImg.Source = CommonFunctions.GetImage(Resources.Commentaries16);
                commentariesImg.Stretch = System.Windows.Media.Stretch.None;
                commentariesImg.EndInit();

                // The host receives the same panel instance on every call, with the tab name, a
                // fresh icon, right-side docking and the unique name used later by
                // PanelsVisibilityChange.
                this.DockPanelShowHide(this, new PanelCreationEventArgs(this._commentariessPanel, makeVisible, Resources.TabName, commentariesImg, AllowDockType.Right, COMMENTARIES_PANEL_NAME));
            }
        }

        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
        {
            switch (oa.Type)
            {
                // These three types are forwarded as active; ShowCommentFor then ignores any
                // document that is not a VerseNumber.
                case DocumentType.Bible:
                case DocumentType.BibleTextRange:
                case DocumentType.Book:
                    if (oa != null && this._commentariessPanel != null)
                    {
                        this._commentariessPanel.ShowCommentFor(oa.Document, true);
                    }

                    break;
            }
        }

        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // The first click creates and shows the panel; later clicks use the toggle's IsChecked
            // to show or hide it.
            if (this._commentariessPanel == null)
            {
                this.CreateOrShowHideView(true);
            }
            else
            {
                // The matching button is found by asking each item whether it contains the clicked
                // control.
                CommandToolItem buttonDef = this._panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                this.CreateOrShowHideView(buttonDef.IsChecked);
            }
        }

        #endregion
        #endregion
    }
}
