/*
 * Connects a rich-text editor panel to the plugin host. It reports module metadata and offers one
 * Home tool button plus Save, Save As, Print and New common commands. It also answers other
 * modules' menu extension requests with an item that copies the requested document's text into the
 * editor. Editors are created by raising DockPanelShowHide, and _currentEditor holds the one that
 * receives appended text and command responses; it is set on creation and on becoming visible, and
 * cleared when that window closes. A supported menu request is stored in _documentToBeEdited and
 * read later by the click handler, so a click acts on the last stored request.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Controls;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.CommonCommands;
using Bible.Module.Common.Plugin.Commands;
using Component.TextEditor.Properties;
using System.Windows;
using System.Linq;
using Source.BibleData;
using Source.BookData;

namespace Component.TextEditor
{
    /// <summary>
    ///     Module proxy exporting IPluginModule so the control framework can find it.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISupportedCommonCommands
    {
        #region Constants

        #region Panel information

        /// <summary>
        ///     Internal unique name for this panel
        /// </summary>
        private const string EDITOR_PANEL_NAME = "editorContainer";
        /// <summary>
        /// Unique name of the single tool button built in CreateToolStrips.
        /// </summary>
        private const string EDITOR_BUTTON_NEW_VIEW = "buttonNewView";

        #endregion

        #endregion

        #region Member Variables
        /// <summary>
        /// Null until the ToolStrips getter first reads it and builds it.
        /// </summary>
        private Collection<CommandStrip> _toolStrips;
        /// <summary>
        /// Null until the CommonCommands getter first reads it and fills it with four commands.
        /// </summary>
        private Collection<SupportedCommand> _commonCommands;
        /// <summary>
        /// Editor that receives appended text and is handed out by Save and Print; set in
        /// CreateOrShowHideView and ActiveContentChange, cleared in WindowClosing when that editor
        /// closes.
        /// </summary>
        private BibleRichTextBox _currentEditor = null;
        /// <summary>
        /// Last menu request of a supported document type; each such request overwrites it, and
        /// menuItem_Click reads it when an added item is clicked.
        /// </summary>
        private ExtendCommandEventArgs _documentToBeEdited = null;
        #endregion


        #region IPluginInfo Members

        /// <summary>
        ///     See <see cref="IPluginInfo.ModuleName" />.
        /// </summary>
        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        /// <summary>
        ///     See <see cref="IPluginInfo.ModuleVersion" />.
        /// </summary>
        public string ModuleVersion
        {
            // Taken from the assembly name's version metadata and formatted with
            // Version.ToString().
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        ///     See <see cref="IPluginInfo.Author" />.
        /// </summary>
        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        /// <summary>
        ///     See <see cref="IPluginInfo.Description" />.
        /// </summary>
        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        /// <summary>
        ///     See <see cref="IPluginInfo.ModuleImage" />.
        /// </summary>
        public BitmapImage ModuleImage
        {
            // A new image is built from the resource data on every read.
            get { return CommonFunctions.GetImage(Resources.Edit16); }
        }

        /// <summary>
        ///     See <see cref="IPluginInfo.ModuleImageBig" />.
        /// </summary>
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Edit32); }
        }

        public int LoadSequence
        {
            get { return 1400; }
        }

        /// <summary>
        ///     Event handler for the control show - hide control on tool bar.
        /// </summary>
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // Passes true, so a new editor is created and shown; nothing here hides an existing
            // panel.
            CreateOrShowHideView(true);
        }

        /// <summary>
        ///     See <see cref="IToolCommands.ToolStrips" />.
        /// </summary>
        public Collection<CommandStrip> ToolStrips
        {
            get
            {
                // Created on first read.
                if (_toolStrips == null)
                {
                    CreateToolStrips();
                }
                return _toolStrips;
            }
        }
        #endregion

        /// <summary>
        /// Raised only by CreateOrShowHideView; with no handler attached, no editor panel is
        /// created.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        #region Constructor

        /// <summary>
        ///     Configure the element
        /// </summary>
        public ModuleProxy() : base()
        {
            // Subscribing in the constructor lets menu requests get the editor item from
            // construction on, before Initialize runs.
            MessengerExtendCommand.Results += new ExtendCommandEventHandler(MessengerExtendCommand_Results);
        }

        #endregion

        #region IPluginModule members

        /// <summary>
        ///     See <see cref="IPluginModule.Initialize" />.
        /// </summary>
        public void Initialize(PluginInitData initData)
        {
        }

        /// <summary>
        ///     See <see cref="IPluginModule.Initialized" />.
        /// </summary>
        public void Initialized()
        {
        }

        /// <summary>
        ///     See <see cref="IPluginModule.Closing" />.
        /// </summary>
        public void Closing()
        {
            // Closing and WindowClosing both go through SaveDocumentChanges.
            SaveDocumentChanges();
        }

        #endregion

        /// <summary>
        /// See <see cref="BaseDockPanelProxy.WindowClosing"/>
        /// </summary>
        /// <param name="window"></param>
        public override void WindowClosing(Control window)
        {
            // Runs before the reference may be cleared, so SaveDocumentChanges still sees the
            // closing editor when it is the current one.
            SaveDocumentChanges();
            // A closed editor is gone: the next text opens a new one.
            if (window == _currentEditor)
            {
                // Once cleared, QueryEnableCommmand disables Save, Save As and Print, and the next
                // menuItem_Click requests a new editor before appending.
                _currentEditor = null;
            }
        }

        /// <summary>
        /// See <see cref="BaseDockPanelProxy.RequestShowPanels"/>
        /// </summary>
        public override void RequestShowPanels()
        {
            // Nothing to do here
        }

        /// <summary>
        /// Create or show/hide he view (presenter/view)
        /// </summary>
        /// <param name="makeVisible">Only create the control (false) or create and show (true)</param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // Without a subscriber nothing is created and _currentEditor keeps its previous value.
            if (DockPanelShowHide != null)
            {
                // Tab icon: the Edit16 image at its native size, with its properties set between
                // BeginInit and EndInit.
                Image uiImage = new Image();
                uiImage.BeginInit();
                uiImage.Source = CommonFunctions.GetImage(Resources.Edit16);
                uiImage.Stretch = System.Windows.Media.Stretch.None;
                uiImage.EndInit();
                // Every call builds a fresh editor and makes it current, even when others are
                // open; older editors stay docked but receive no appended text until
                // ActiveContentChange makes one current again.
                _currentEditor = new BibleRichTextBox()
                {
                    Name = "_internalTextEditor"
                };
                // Passes the editor, the visibility flag, the tab caption, the icon, centre
                // docking and the fixed panel name to the host.
                DockPanelShowHide(this, new PanelCreationEventArgs(_currentEditor,
                                                                    makeVisible, Resources.TabName, uiImage,
                                                                    AllowDockType.Center, EDITOR_PANEL_NAME, true));

            }
        }

        public override void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView)
        {
            // Hidden panels and controls that are not editors leave _currentEditor unchanged, so
            // it tracks the editor most recently created or made visible.
            var editor = control as BibleRichTextBox;
            if (isVisible && (editor != null))
            {
                _currentEditor = editor;
            }
        }

        /// <summary>
        /// Create the tool strips (menu, tool bar and context menu) and store them on the variable.
        /// </summary>
        private void CreateToolStrips()
        {
            // Called only from the ToolStrips getter while the field is null, so the strips are
            // built once.
            _toolStrips = new Collection<CommandStrip>();
            // One button that opens a new editor; New on the common commands needs an editor first.
            CommandToolItem newViewItem = new CommandToolItem
            {
                DynamicButtonDescription = new ToolButtonDefinition
                {
                    Width = 50.0,
                    ImagePosition = ButtonImagePosition.Top,
                    PartVisibility = ButtonPartVisibility.ImageAndText,
                    Header = Resources.TabName,
                    UniqueName = EDITOR_BUTTON_NEW_VIEW,
                    LargeImage = new Image { Source = CommonFunctions.GetImage(Resources.Edit32) },
                    Click = DocumentNewView_Click
                },
                ToolTip = Resources.ModuleDescription
            };
            ToolGroup toolGroup = new ToolGroup { Name = Resources.ModuleName, ToolItems = new Collection<CommandToolItem> { newViewItem } };
            // The result is a single strip on the Home tab, with one group holding the one button.
            _toolStrips.Add(new CommandStrip { Name = Resources.ModuleName, ToolGroupType = ToolGroupType.Home, ToolGroups = new Collection<ToolGroup> { toolGroup } });
        }

        #region Handle the action document

        /// <summary>
        /// SaveDocumentChanges
        /// </summary>
        private void SaveDocumentChanges()
        {
            // Uses the same callback as Save and Save As, which builds a response with the current
            // editor and the default .rtf file name.
            SaveCallbackFunction();
        }

        private void MessengerExtendCommand_Results(string senderName, ExtendCommandEventArgs e)
        {
            // Only menu requests that carry a document are answered; other request types or a null
            // document add nothing.
            if ((e.CommandTypeToExtend == CommandToExtendType.Menu) && (e.Document != null))
            {
                switch (e.DocumentType)
                {
                    // These six types get the menu item; any other DocumentType leaves the switch
                    // with no item and leaves _documentToBeEdited as it was.
                    case DocumentType.Bible:
                    case DocumentType.BibleTextRange:
                    case DocumentType.Book:
                    case DocumentType.DictionaryEntry:
                    case DocumentType.Other:
                    case DocumentType.Text:
                        {
                            // Stored because the click handler gets only the menu item and routed
                            // args, so this field is its only path to the request; a later request
                            // replaces it even if an older item is clicked.
                            _documentToBeEdited = e;
                            Collection<object> collection = new Collection<object>();
                            MenuItem writeTextItem = new MenuItem();
                            writeTextItem.Click += menuItem_Click;
                            // Header is the MoveToEditText resource, a space, then the document
                            // title.
                            writeTextItem.Header = Resources.MoveToEditText + " " + e.DocumentTitle;
                            // Set the correct icon
                            AutoGreyableImage autoGreyableImage = new AutoGreyableImage();
                            autoGreyableImage.Source = CommonFunctions.GetImage(Resources.Edit16);
                            writeTextItem.Icon = autoGreyableImage;

                            collection.Add(writeTextItem);
                            // The item goes back to the requester through AddCommands.
                            e.AddCommands(collection);
                            break;
                        }
                }
            }
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            // Stays empty when no branch yields text; the editor then receives only the trailing
            // line break.
            string fixedText = "";

            switch (_documentToBeEdited.DocumentType)
            {
                case DocumentType.Bible:
                    // documentToBeEdited.Document - BibleInfo;
                    // documentToBeEdited.Document / DocumentSource = VerseNumber;
                    // docementToBeEdited.Text = Verse text - may not be present
                    {
                        // For Bible documents the bible comes from DocumentSource and the location
                        // from Document; without a BibleInfo, fixedText stays empty.
                        BibleInfo bible = _documentToBeEdited.DocumentSource as BibleInfo;
                        if (bible != null)
                        {
                            VerseNumber verse = _documentToBeEdited.Document as VerseNumber;
                            if (verse != null)
                            {
                                // Single verse...
                                fixedText = verse.ToString(false);
                                VerseText verseText = null;
                                if (bible != null)
                                {
                                    // Verse text is read from the bible; if the result is null,
                                    // only the verse reference is written.
                                    verseText = bible.ReadBibleText(verse);
                                }
                                else
                                {
                                    verseText = verse.GetVerseText();
                                }
                                if (verseText != null)
                                {
                                    // Reference on the first line, verse text on the next.
                                    fixedText += "\r\n" + verseText.Text;
                                }
                            }
                            else
                            {
                                // List of verses
                                // First build the verse list
                                Collection<VerseText> verseList = null;
                                // When Document is not a VerseNumber, a single VerseRange is
                                // tried, then a VerseRangeCollection; if neither matches,
                                // verseList stays null.
                                VerseRange verseRange = _documentToBeEdited.Document as VerseRange;
                                if (verseRange != null)
                                {
                                    // Single verse range...
                                    if (bible != null)
                                    {
                                        verseList = bible.ReadBibleText(verseRange);
                                    }
                                    else
                                    {
                                        verseList = verseRange.GetVersesInRange();
                                    }
                                }
                                else
                                {
                                    VerseRangeCollection verseRanges = _documentToBeEdited.Document as VerseRangeCollection;
                                    if (verseRanges != null)
                                    {
                                        if (bible != null)
                                        {
                                            verseList = bible.ReadBibleText(verseRanges);
                                        }
                                        else
                                        {
                                            verseList = verseRanges.GetVersesInRange();
                                        }
                                    }
                                }

                                string verseListText = "";
                                // Text supplied with the request takes precedence over verses read
                                // from the bible.
                                if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
                                {
                                    verseListText = _documentToBeEdited.Text;
                                }
                                else if ((verseList != null) && (verseList.Count > 0))
                                {
                                    foreach (VerseText text in verseList)
                                    {
                                        // Example: verse 3 with text "abc" adds "3. abc\r\n"; each
                                        // line carries only the verse number, because the title
                                        // heads the block.
                                        verseListText += string.Format("{0}. {1}\r\n", text.Location.Verse, text.Text);
                                    }
                                }

                                // Title line then the list, e.g. "Title\r\n3. abc\r\n4. def\r\n";
                                // with no verses and no Text, only the title and a line break
                                // remain.
                                fixedText = string.Format("{0}\r\n{1}", _documentToBeEdited.DocumentTitle, verseListText);
                            }
                        }

                        break;
                    }
               // DocumentType.BibleTextRange and DocumentType.Other get a menu item but fall
               // to the default branch here, so only their Text is used.
               case DocumentType.Book:
                    // documentToBeEdited.Document - BookInfo or BookLocation;
                    // docementToBeEdited.Text = chapter text - may not be present
                    {
                        // Document may be a BookLocation itself or an object that exposes one
                        // through IBookLocalizable.
                        BookLocation resourceLocation = _documentToBeEdited.Document as BookLocation;
                        if (resourceLocation == null)
                        {
                            // The 'as' cast gives null when Document is neither type, and then
                            // the location stays null.
                            IBookLocalizable bookLocalizable = _documentToBeEdited.Document as IBookLocalizable;
                            resourceLocation = (bookLocalizable != null) ? bookLocalizable.ResourceLocation : null;
                        }
                        if (resourceLocation != null)
                        {
                            string chapterText = "";
                            // Text supplied with the request takes precedence over reading the
                            // chapter.
                            if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
                            {
                                chapterText = _documentToBeEdited.Text;
                            }
                            else if (resourceLocation.ParagraphNumber != null)
                            {
                                // We have to get the paragraph!
                                ChapterTextCollection paragraphs = resourceLocation.GetBookChapter().TextItems;
                                // The paragraph whose SequenceNo equals ParagraphNumber; if none
                                // matches, chapterText stays empty and only the location line is
                                // written.
                                ChapterText paragraph = paragraphs.FirstOrDefault(t => t.SequenceNo == resourceLocation.ParagraphNumber);
                                if (paragraph != null)
                                {
                                    chapterText = paragraph.Text;
                                }
                            }
                            else
                            {
                                // Without a paragraph number the whole chapter is copied, each
                                // paragraph followed by a line break.
                                foreach (ChapterText paragraph in resourceLocation.GetBookChapter().TextItems)
                                {
                                    chapterText += paragraph.Text + "\r\n";
                                }
                            }
                            
                            // Readable location as heading, then the text, e.g.
                            // "location\r\nparagraph text".
                            fixedText = string.Format("{0}\r\n{1}", resourceLocation.GetReadableLocation(false), chapterText);
                        }

                        break;
                    }
                case DocumentType.Text:
                    // documentToBeEdited.Document - string
                    {
                        // A Text document whose Document is not a string produces no text.
                        if (_documentToBeEdited.Document is string)
                        {
                            // Example: title "Notes" and document "abc" give "Notes\r\nabc".
                            fixedText = string.Format("{0}\r\n{1}", _documentToBeEdited.DocumentTitle, _documentToBeEdited.Document as string);
                        }
                        break;
                    }
                default:
                    {
                        // Anything else, just dump the text to the editor
                        if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
                        {
                            // This branch also handles DictionaryEntry; with empty Text, only the
                            // trailing line break is appended.
                            fixedText = _documentToBeEdited.Text;
                        }
                        break;
                    }
            }

            // Creating a view sets _currentEditor when the host handles DockPanelShowHide.
            if (_currentEditor == null)
            {
                CreateOrShowHideView(true);
            }
            // Every append ends with a line break, so each copied block starts on a new line.
            fixedText += "\r\n";
            _currentEditor.AppendText(fixedText);
        }

        #endregion

        #region Save.. Functions (for common commands)

        /// <summary>
        /// Event handler for the new view button.
        /// </summary>
        private void DocumentNewView_Click(object sender, EventArgs e)
        {
            CreateOrShowHideView(true);
        }

        /// <summary>
        /// See <see cref="ISupportedCommonCommands.CommonCommands"/>
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                // Built once on first read; later reads return the same four commands.
                if (_commonCommands == null)
                {
                    _commonCommands = new Collection<SupportedCommand>();

                    SupportedCommand saveDocumentCommand = new SupportedCommand();
                    saveDocumentCommand.SupportedCommandType = CommandType.Save;
                    saveDocumentCommand.QueryEnableCommmand = QueryEnableCommmand;
                    // Save and Save As share this callback, so both return the same response.
                    saveDocumentCommand.ExecuteCommand = SaveCallbackFunction;
                    _commonCommands.Add(saveDocumentCommand);

                    SupportedCommand saveAsDocumentCommand = new SupportedCommand();
                    saveAsDocumentCommand.SupportedCommandType = CommandType.SaveAs;
                    saveAsDocumentCommand.QueryEnableCommmand = QueryEnableCommmand;
                    saveAsDocumentCommand.ExecuteCommand = SaveCallbackFunction;
                    _commonCommands.Add(saveAsDocumentCommand);

                    SupportedCommand printDocumentCommand = new SupportedCommand();
                    printDocumentCommand.SupportedCommandType = CommandType.Print;
                    printDocumentCommand.QueryEnableCommmand = QueryEnableCommmand;
                    // Print has its own callback, which reads the current editor's file name.
                    printDocumentCommand.ExecuteCommand = PrintCallbackFunction;
                    _commonCommands.Add(printDocumentCommand);

                    SupportedCommand newDocumentCommand = new SupportedCommand();
                    newDocumentCommand.SupportedCommandType = CommandType.NewDocument;
                    newDocumentCommand.QueryEnableCommmand = QueryEnableCommmand;
                    // New only creates and shows an editor.
                    newDocumentCommand.ExecuteCommand = CreateDocumentCallbackFunction;
                    _commonCommands.Add(newDocumentCommand);
                }
                return _commonCommands;
            }
        }

        private ExecuteCommandResponse SaveCallbackFunction()
        {
            // The response carries the current editor as RtfControl content, with DefaultFileName
            // plus ".rtf" as the file name; this method writes nothing itself.
            return new ExecuteCommandResponse(true, _currentEditor, ContentType.RtfControl, Resources.DefaultFileName + ".rtf");
        }


        private ExecuteCommandResponse PrintCallbackFunction()
        {
            // Reads _currentEditor.FileName, so it needs an editor; QueryEnableCommmand disables
            // Print while _currentEditor is null.
            return new ExecuteCommandResponse(true, _currentEditor, ContentType.RtfControl, _currentEditor.FileName);
        }


        private ExecuteCommandResponse CreateDocumentCallbackFunction()
        {
            // Always requests a visible editor, then returns null, so New hands no content back.
            CreateOrShowHideView(true);

            return null;
        }


        /// <summary>
        /// With no editor every command except New is disabled, so New can always create an
        /// editor.
        /// </summary>
        private bool QueryEnableCommmand(CommandType type)
        {
            if (_currentEditor != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.SaveAs:
                    case CommandType.Print:
                        // Save, Save As and Print follow the editor's IsEnabled state.
                        return ((_currentEditor != null) && _currentEditor.IsEnabled);

                    case CommandType.NewDocument:
                        return true;

                    default:
                        // Any other command type stays disabled, even when an editor exists.
                        return false;
                }
            }
            return (type == CommandType.NewDocument);
        }

        #endregion
    }
}
