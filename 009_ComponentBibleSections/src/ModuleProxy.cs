using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.BibleSections.DockPanels;
using Component.BibleSections.Events;
using Component.BibleSections.Properties;
using Source.BibleData;

namespace Component.BibleSections
{
    /// <summary>
    /// Plug-in entry point. It supplies the toolbar toggle button, creates the section panel on
    /// first need, and turns the panel's double-clicks into open-document messages.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        #region constants

        /// <summary>
        /// The bible sections panel name
        /// </summary>
        private const string BIBLESECTIONS_PANEL_NAME = "bibleSectionsPanelName";

        #endregion

        #region Private fields
        /// <summary>
        /// Created on first use by CreateOrShowHideView and then kept. Hiding asks the host to hide
        /// this same instance and never discards it.
        /// </summary>
        private SectionList _sectionListPanel;
        /// <summary>
        /// Filled on the first read of PanelShowingButtons. PanelsVisibilityChange and the click
        /// handler use the field directly.
        /// </summary>
        private Collection<CommandToolItem> _panelsShowingButtons;
        #endregion

        #region Public properties

        /// <summary>
        /// Occurs when [dock panel show hide].
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>The name of the module.</value>
        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        /// <summary>
        /// Gets the module version.
        /// </summary>
        /// <value>The module version.</value>
        public string ModuleVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Gets the author.
        /// </summary>
        /// <value>The author.</value>
        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        /// <summary>
        /// Gets the module image.
        /// </summary>
        /// <value>The module image.</value>
        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Resources.Sections16); }
        }

        /// <summary>
        /// Gets the module image big.
        /// </summary>
        /// <value>The module image big.</value>
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Sections32); }
        }

        /// <summary>
        /// Gets the load sequence.
        /// </summary>
        /// <value>The load sequence.</value>
        public int LoadSequence
        {
            get { return 1300; }
        }

        #endregion

        /// <summary>
        /// Gets the panel showing buttons.
        /// </summary>
        /// <value>The panel showing buttons.</value>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // Built once and cached, so the host always gets the same button instance, and
                // lookups by sender or by unique name find it.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();
                    // UniqueName matches the panel name passed in PanelCreationEventArgs, which is
                    // how PanelsVisibilityChange finds this button.
                    var buttonShowViewPanel = new CommandToolItem
                    {
                        DynamicButtonDescription = new ToolButtonDefinition
                        {
                            Width = 50,
                            ImagePosition = ButtonImagePosition.Left,
                            PartVisibility = ButtonPartVisibility.ImageAndText,
                            IsToggleable = true,
                            Header = Resources.ButtonHeader,
                            UniqueName = BIBLESECTIONS_PANEL_NAME,
                            Image = new System.Windows.Controls.Image()
                        }
                    };
                    buttonShowViewPanel.DynamicButtonDescription.Image.BeginInit();
                    buttonShowViewPanel.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Sections16);
                    buttonShowViewPanel.ToolTip = Resources.ButtonToolTip;
                    buttonShowViewPanel.DynamicButtonDescription.Image.EndInit();
                    buttonShowViewPanel.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    buttonShowViewPanel.DynamicButtonDescription.LargeImage.BeginInit();
                    buttonShowViewPanel.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Sections32);
                    buttonShowViewPanel.DynamicButtonDescription.LargeImage.EndInit();
                    // The button is toggleable; after a click its checked state decides whether to
                    // show or hide.
                    buttonShowViewPanel.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;
                    _panelsShowingButtons.Add(buttonShowViewPanel);
                }
                return _panelsShowingButtons;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleProxy"/> class.
        /// </summary>
        public ModuleProxy()
        {

        }

        /// <summary>
        /// Prepares the bible title.
        /// </summary>
        /// <param name="oa">The oa.</param>
        /// <returns></returns>
        private string PrepareBibleTitle(OpenDocumentEventArgs oa)
        {
            // Returns the verse number text when the document is a VerseNumber, and "???" for
            // anything else.
            var messageText = "???";
            var verseNumber = oa.Document as VerseNumber;
            if (verseNumber != null)
            {
                return verseNumber.ToString();
            }
            return messageText;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Closing()
        {
        }

        /// <summary>
        /// Initializes the specified init data.
        /// </summary>
        /// <param name="initData">The init data.</param>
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
        /// Requests the show panels.
        /// </summary>
        public override void RequestShowPanels()
        {
            CreateOrShowHideView(true);
        }


        /// <summary>
        /// Panelses the visibility change.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="panelName">Name of the panel.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
            // The host can report visibility for any panel; only this module's panel updates the
            // button, keeping the toggle in step when the panel is shown or closed elsewhere.
            if (BIBLESECTIONS_PANEL_NAME.Equals(panelName))
            {
                var chk = _panelsShowingButtons.FirstOrDefault(p => p.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (chk != null)
                {
                    chk.IsChecked = isVisible;
                }
            }
        }
        /// <summary>
        /// Creates the or show hide view.
        /// </summary>
        /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // Only the first call creates the panel. Later calls only ask the host to show or hide
            // that instance.
            if (_sectionListPanel == null)
            {
                _sectionListPanel = new SectionList();
                _sectionListPanel.ShowBibleVerse += _sectionListPanel_ShowBibleBooks;
                // NaN means auto size, so the panel takes the size of the dock area the host gives
                // it.
                _sectionListPanel.Height = double.NaN;
                _sectionListPanel.Width = double.NaN;
            }
            if (DockPanelShowHide != null)
            {
                var image = new System.Windows.Controls.Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Resources.Sections16);
                image.Stretch = System.Windows.Media.Stretch.None;
                image.EndInit();
                // With no subscriber, nothing is shown, although the panel has still been created.
                DockPanelShowHide(this,
                                  new PanelCreationEventArgs(_sectionListPanel, makeVisible, Resources.TabName, image,
                                                   AllowDockType.Bottom, BIBLESECTIONS_PANEL_NAME));
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonShowHideViewPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // The first click always creates and shows the panel, whatever the button's checked
            // state.
            if (_sectionListPanel == null)
            {
                CreateOrShowHideView(true);
                return;
            }
            // The sender is matched to its CommandToolItem to read the checked state that the
            // click has just set.
            var chk = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));

            CreateOrShowHideView(chk.IsChecked);
        }

        /// <summary>
        /// Handles the ShowBibleBooks event of the _sectionListPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Component.BibleSections.Events.ShowBibleVerseEventArgs"/> instance containing the event data.</param>
        private void _sectionListPanel_ShowBibleBooks(object sender, ShowBibleVerseEventArgs e)
        {
            // With no receiver for open-document messages, a double-click does nothing, not even
            // the loading message.
            if (MessengerOpenDocument.MessageReceiverExist)
            {
                // The title joins bible title, section heading and location with ", ". It is used
                // both in the loading message and as the document title.
                string title = string.Format("{0}, {1}, {2}", e.CurrentBible.Title, e.VerseText.TextTitle, e.VerseText.Location.ToString(false));
                MessengerInfoMessage.SendMessage(this, string.Format(Resources.OpenText, title), MessageType.info);

                // Stays null when no range is given; otherwise it holds that single range.
                VerseRangeCollection selText = null;
                if (e.SelectedText != null)
                {
                    selText = new VerseRangeCollection();
                    selText.Add(e.SelectedText);
                }
                // The document opens at the section's own location.
                MessengerOpenDocument.Open(this,
                                          new OpenBibleDocumentEventArgs(e.VerseText.Location, ModuleName, DocumentType.Bible, title, ModuleImage, null,
                                          selText, null));
            }
        }

    }

}
