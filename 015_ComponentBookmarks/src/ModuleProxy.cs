/*
 * Hosts the bookmark panel as a dockable view and opens whatever its bookmarks point at.
 * PanelShowingButtons builds one toggle button, and PanelsVisibilityChange keeps that button's
 * checked state in step with the panel. RequestShowPanels and the button's click handler both go
 * through CreateOrShowHideView. That method creates the panel on first use, subscribes to its
 * OpenBookmark event and raises DockPanelShowHide so the host can dock it. When a bookmark is
 * chosen in the panel, BookmarksPanel_OpenBookmark dispatches on the bookmark's type.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.Bookmarks.Data;
using Component.Bookmarks.DockPanels;
using Component.Bookmarks.Events;
using Component.Bookmarks.Properties;
using Source.BibleData;
using Source.BookData;

namespace Component.Bookmarks
{
    /// <summary>
    /// The proxy of the bookmarks module: it shows the bookmark panel, which from then on also adds
    /// the "Bookmark" entry to the other modules' context menus, and opens the bookmarks chosen in
    /// it.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule
    {
        /// <summary>
        /// One name for the toggle button, the dock panel and the visibility events.
        /// </summary>
        private const string BOOKMARKS_PANEL_NAME = "bookmarksPanelName";

        /// <summary>
        /// Built only by the PanelShowingButtons getter and null until then; PanelsVisibilityChange
        /// and the click handler both search this list.
        /// </summary>
        private Collection<CommandToolItem> _panelsShowingButtons;
        /// <summary>
        /// Created on the first CreateOrShowHideView call and never reset, so later show and hide
        /// requests reuse the same panel and its OpenBookmark subscription.
        /// </summary>
        private BookmarksControlWPF _bookmarksPanel;

        /// <summary>
        /// Carries the panel and its dock settings; if nothing subscribes, the panel is still
        /// created but never handed to the host.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            // Taken from the assembly's version metadata rather than from a resource string.
            get { return GetType().Assembly.GetName().Version.ToString(); }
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
            get { return CommonFunctions.GetImage(Resources.Bookmarks16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Bookmarks32); }
        }

        public int LoadSequence
        {
            get { return 1600; }
        }

        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // The button is built on the first read, and later reads return the same
                // collection, so IsChecked changes land on the button already handed out.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();
                    CommandToolItem button = new CommandToolItem();
                    button.DynamicButtonDescription = new ToolButtonDefinition();
                    button.DynamicButtonDescription.Width = 60;
                    button.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    button.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    button.DynamicButtonDescription.IsToggleable = true;
                    button.DynamicButtonDescription.Header = Resources.ButtonHeader;
                    button.ToolTip = Resources.ButtonToolTip;
                    // The same name as the dock panel, which lets PanelsVisibilityChange find this
                    // button again from a panel name.
                    button.DynamicButtonDescription.UniqueName = BOOKMARKS_PANEL_NAME;
                    button.DynamicButtonDescription.Image = new Image();
                    button.DynamicButtonDescription.Image.BeginInit();
                    button.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Bookmarks16);
                    button.DynamicButtonDescription.Image.EndInit();
                    button.DynamicButtonDescription.LargeImage = new Image();
                    button.DynamicButtonDescription.LargeImage.BeginInit();
                    button.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Bookmarks32);
                    button.DynamicButtonDescription.LargeImage.EndInit();
                    button.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;
                    _panelsShowingButtons.Add(button);
                }

                return _panelsShowingButtons;
            }
        }

        /// <summary>
        /// No setup is needed here, because the panel is built in RequestShowPanels or on the first
        /// button click.
        /// </summary>
        public void Initialize(PluginInitData initData)
        {
        }

        public void Initialized()
        {
        }

        public void Closing()
        {
        }

        /// <summary>
        /// The panel is built at start, so the context-menu entry is there from the beginning.
        /// </summary>
        public override void RequestShowPanels()
        {
            CreateOrShowHideView(true);
        }

        public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
            if (BOOKMARKS_PANEL_NAME.Equals(panelName))
            {
                // Matches the unique name ordinally; with no match, the button's state is left
                // unchanged.
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (button != null)
                {
                    button.IsChecked = isVisible;
                }
            }
        }

        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // Before the panel exists, a click always shows it, whatever the button's checked
            // state is.
            if (_bookmarksPanel == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                // Finds the toggle that owns the clicked control, then shows or hides the panel to
                // match its checked state.
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(button.IsChecked);
            }
        }

        private void CreateOrShowHideView(bool makeVisible)
        {
            if (_bookmarksPanel == null)
            {
                _bookmarksPanel = new BookmarksControlWPF();
                _bookmarksPanel.OpenBookmark += new OpenBookmarkEventHandler(BookmarksPanel_OpenBookmark);
                // NaN width and height let the panel size itself to the dock area.
                _bookmarksPanel.Height = Double.NaN;
                _bookmarksPanel.Width = Double.NaN;
            }

            if (DockPanelShowHide != null)
            {
                Image image = new Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Resources.Bookmarks16);
                image.Stretch = System.Windows.Media.Stretch.None;
                image.EndInit();
                // Docks the panel on the left under the tab name; BOOKMARKS_PANEL_NAME identifies
                // it in later visibility calls.
                DockPanelShowHide(this, new PanelCreationEventArgs(_bookmarksPanel, makeVisible, Resources.TabName, image, AllowDockType.Left, BOOKMARKS_PANEL_NAME));
            }
        }

        /// <summary>
        /// Opens the place a bookmark points at: a verse in the Bible view, a book paragraph in the
        /// book view, a file or web address through the shell. A text bookmark has nothing to open.
        /// </summary>
        private void BookmarksPanel_OpenBookmark(object sender, OpenBookmarkEventArgs e)
        {
            Bookmark bookmark = e.BookmarkItem;
            try
            {
                switch (bookmark.Type)
                {
                    case BookmarkType.BibleLocation:
                        // Parses the stored location into verse ranges; the document opens at the
                        // first verse of the first range and receives all the ranges.
                        VerseRangeCollection ranges = new VerseRangeCollection(bookmark.Location);
                        MessengerOpenDocument.Open(Resources.ModuleName, new OpenBibleDocumentEventArgs(ranges[0].VerseFrom, Resources.ModuleName,
                            DocumentType.Bible, bookmark.Name, ModuleImage, null, ranges));
                        break;
                    case BookmarkType.BookLocation:
                        // Parses the same string field as a book location, and the book view opens
                        // at its paragraph.
                        BookLocation location = new BookLocation(bookmark.Location);
                        MessengerOpenDocument.Open(Resources.ModuleName, new OpenBookDocumentEventArgs(location, Resources.ModuleName,
                            DocumentType.Book, bookmark.Name, ModuleImage, null, null, location.ParagraphNumber));
                        break;
                    case BookmarkType.File:
                    case BookmarkType.WebAddress:
                        // The shell opens the path or address with its default handler; a Text
                        // bookmark matches no case, so nothing happens.
                        Process.Start(bookmark.Location);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in parsing, opening or starting the process is reported as a message
                // and is not rethrown.
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }
    }
}
