/*
 * Plugs a book-names editor into the host application by exposing module metadata and one toolbar
 * button. The constructor builds a fixed hierarchy of one command strip, one tool group and one
 * button, so ToolStrips is ready before the host calls Initialize. Initialize stores the host's
 * main window, and the button's click handler later uses it as the owner of a modal
 * BooksNamesEditor dialog. Any exception thrown while opening that dialog is reported through
 * MessengerInfoMessage instead of reaching the host.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Tools;

using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

using Component.BibleBookNamesTools.DockPanel;

namespace Component.BibleBookNamesTools
{
    public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
    {
        private const string BOOK_EDITOR_NAME    = "bookConverter";
        private const string BOOK_CONVERTER_NAME = "bookConverter";
        private const string BOOK_IMPORTER_NAME  = "bookImporter";
        /// <summary>
        /// Filled once by CreateToolStrips in the constructor; ToolStrips hands out this same
        /// collection.
        /// </summary>
        private Collection<CommandStrip> _toolStrips;

        // IPluginInfo
        public string             ModuleName       { get { return Properties.Resources.ModuleName; } }
        /// <summary>
        /// Read from the loaded assembly's metadata at runtime, so it follows whatever version the
        /// built assembly carries.
        /// </summary>
        public string             ModuleVersion    { get { return GetType().Assembly.GetName().Version.ToString(); } }
        public string             Author           { get { return Properties.Resources.ModuleAuthor; } }
        public string             Description      { get { return Properties.Resources.ModuleDescription; } }
        /// <summary>
        /// The same 16 and 32 pixel images are reused below as the button's small and large icons.
        /// </summary>
        public BitmapImage        ModuleImage      { get { return CommonFunctions.GetImage(Properties.Resources.BbLabel16); } }
        public BitmapImage        ModuleImageBig   { get { return CommonFunctions.GetImage(Properties.Resources.BbLabel32); } }

        // IPluginModule
        public int                           LoadSequence         { get { return 1000; } }

        // IToolCommands
        public Collection<CommandStrip> ToolStrips       { get { return _toolStrips; } }
        /// <summary>
        /// Set only by Initialize; until then it is null, and a dialog opened before that would
        /// have no owner.
        /// </summary>
        private Window MainApplication { get; set; }

        // Constructor
        public ComponentProxy()
        {
            // Building the strips here rather than in Initialize means the host can read
            // ToolStrips as soon as the object exists.
            CreateToolStrips();
        }


        public void Closing() { }
        public void Initialize(PluginInitData initData) { MainApplication = initData.MainApplication; }
        public void Initialized() { }

        private void CreateToolStrips()
        {
            // The structure is strip, then its ToolGroups, then each group's ToolItems, each level
            // holding exactly one entry here.
            _toolStrips = new Collection<CommandStrip>();

            // CommandStrip
            CommandStrip commandStrip = new CommandStrip()
            {
                Name = Properties.Resources.BooksToolsCommandStripName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0
            };
            _toolStrips.Add(commandStrip);

            // Setting properties after the Add still takes effect, because the collection holds a
            // reference to this same object.
            commandStrip.ToolGroupType = ToolGroupType.Tools;
            commandStrip.ToolGroups = new Collection<ToolGroup>();

            // ToolGroup
            ToolGroup toolGroup = new ToolGroup()
            {
                Name = Properties.Resources.BooksToolsGroupName,
            };
            commandStrip.ToolGroups.Add(toolGroup);

            toolGroup.ToolItems = new Collection<CommandToolItem>();

            // Books Names Editor
            CommandToolItem commandItem = new CommandToolItem();

            // A 50-wide, non-toggle button with the image above its text.
            commandItem.DynamicButtonDescription = new ToolButtonDefinition();
            commandItem.DynamicButtonDescription.Width = 50;
            commandItem.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            commandItem.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
            commandItem.DynamicButtonDescription.IsToggleable = false;
            commandItem.DynamicButtonDescription.Header = Properties.Resources.BooksNamesEditorButtonHeader;

            commandItem.ToolTip = Properties.Resources.BooksNamesEditorButtonTooltipText;

            // The host identifies the button by this unique name.
            commandItem.DynamicButtonDescription.UniqueName = BOOK_EDITOR_NAME;
            commandItem.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
            // BeginInit and EndInit wrap the Source assignment so the Image control initialises
            // once with its source in place.
            commandItem.DynamicButtonDescription.Image.BeginInit();
            commandItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.BbLabel16); 
            commandItem.DynamicButtonDescription.Image.EndInit();

            commandItem.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            commandItem.DynamicButtonDescription.LargeImage.BeginInit();
            commandItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.BbLabel32); 
            commandItem.DynamicButtonDescription.LargeImage.EndInit();

            // The handler takes EventArgs, which RoutedEventHandler accepts through delegate
            // parameter contravariance.
            commandItem.DynamicButtonDescription.Click = new RoutedEventHandler(BooksNamesEditor_Click);
            toolGroup.ToolItems.Add(commandItem);              
        }

        private void BooksNamesEditor_Click(object sender, EventArgs e)
        {
            try
            {
                // A fresh editor window is created on every click; ShowDialog blocks until the
                // user closes it.
                BooksNamesEditor booksNamesEditor = new BooksNamesEditor();
                booksNamesEditor.Owner = MainApplication;
                booksNamesEditor.ShowDialog();
            }
            catch (Exception ex)
            {
                // The module name is passed so the reported message says which plugin failed.
                MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, ex);
            }
        }
    }
}
