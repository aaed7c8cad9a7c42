/*
 * Connects the books tools to the host application. It reports the module's name, version, author,
 * description, icons and load sequence. It also supplies one command strip whose two buttons open
 * a book editor window and a book import window. The strip is built in the constructor, so
 * ToolStrips is already filled when the host first reads it. Initialize stores the host's main
 * window, and each button handler sets it as the owner of the modal window it opens. Any exception
 * from creating or showing either window is caught and reported through MessengerInfoMessage under
 * the module name, so it does not reach the host.
 */
using System;
using System.Windows;
using System.Resources;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin;
using Bible.Common;
using Bible.Common.Actions;
using Component.BooksTools.DockPanel;
using Component.BooksTools.Import;
using Component.BooksTools.Properties;

namespace Component.BooksTools
{
    public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
    {
        #region Private variables

        /// <summary>
        /// Given to the editor button as its UniqueName. It must differ from BOOK_IMPORTER_NAME so
        /// the two buttons stay distinct.
        /// </summary>
        private const string BOOK_EDITOR_NAME = "bookEditor";
        private const string BOOK_IMPORTER_NAME = "bookImporter";

        #endregion


        #region Private properties

        /// <summary>
        /// Set by Initialize and used as the Owner of every dialog opened from the buttons. It is
        /// null until Initialize has run.
        /// </summary>
        private Window MainApplication { get; set; }

        #endregion


        #region IPluginInformation Implementation

        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            // Reads the version from the assembly of the runtime type. A subclass declared in
            // another assembly would therefore report that assembly's version.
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
            get { return CommonFunctions.GetImage(Resources.BooksTools16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.BooksTools32); }
        }

        public int LoadSequence
        {
            get { return 1000; }
        }

        #endregion


        #region IToolStripProvider Implementation

        /// <summary>
        /// Assigned once in CreateToolStrips. The getter returns this same instance every time, so
        /// anything the host adds to or removes from it is visible here.
        /// </summary>
        private System.Collections.ObjectModel.Collection<CommandStrip> _toolStrips = null;
        public System.Collections.ObjectModel.Collection<CommandStrip> ToolStrips
        {
            get { return _toolStrips; }
        }

        #endregion


        #region ctor

        public ComponentProxy()
        {
            // Building the strips here means ToolStrips is never null on a constructed instance.
            CreateToolStrips();
        }

        #endregion


        #region IToolProvider Implementation

        public void Closing()
        {
        }

        public void Initialize(PluginInitData initData)
        {
            MainApplication = initData.MainApplication;
        }

        public void Initialized()
        {
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Builds a fixed hierarchy: one strip in row 0 holding one group of type Tools with two
        /// buttons. Both buttons get the same layout: width 50, image on the left, image and text
        /// shown, and not toggleable. Each button also gets a small and a large image from the
        /// resources and its own click handler.
        /// </summary>
        private void CreateToolStrips()
        {
            #region Version 2

             _toolStrips = new System.Collections.ObjectModel.Collection<CommandStrip>();

            CommandStrip stripBooks = new CommandStrip
            {
                Name = Resources.BooksToolsCommandStripName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0
            };
            // The strip is added before its groups are filled. This works because the collection
            // holds the reference, so the groups and items added later are still reached through
            // _toolStrips.
            _toolStrips.Add(stripBooks);

            stripBooks.ToolGroupType = ToolGroupType.Tools;
            stripBooks.ToolGroups = new System.Collections.ObjectModel.Collection<ToolGroup>();

            ToolGroup group1 = new ToolGroup()
            {
                Name = Resources.BooksToolsGroupName
            };
            stripBooks.ToolGroups.Add(group1);

            group1.ToolItems = new System.Collections.ObjectModel.Collection<CommandToolItem>();

            CommandToolItem item1 = new CommandToolItem();
            item1.DynamicButtonDescription = new ToolButtonDefinition();
            item1.DynamicButtonDescription.Width = 50D;
            item1.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
            item1.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
            item1.DynamicButtonDescription.IsToggleable = false;

            item1.DynamicButtonDescription.Header = Resources.BooksEditorButtonHeader;
            item1.ToolTip = Resources.BooksEditorButtonTooltipText;

            item1.DynamicButtonDescription.UniqueName = BOOK_EDITOR_NAME;

            // The Source assignment sits between BeginInit and EndInit. The BitmapImage returned
            // by GetImage is cast to ImageSource to fit the Image control.
            item1.DynamicButtonDescription.Image = new Image();
            item1.DynamicButtonDescription.Image.BeginInit();
            item1.DynamicButtonDescription.Image.Source = (System.Windows.Media.ImageSource)CommonFunctions.GetImage(Resources.BooksEdit16);
            item1.DynamicButtonDescription.Image.EndInit();

            item1.DynamicButtonDescription.LargeImage = new Image();
            item1.DynamicButtonDescription.LargeImage.BeginInit();
            item1.DynamicButtonDescription.LargeImage.Source = (System.Windows.Media.ImageSource)CommonFunctions.GetImage(Resources.BooksEdit32);
            item1.DynamicButtonDescription.LargeImage.EndInit();

            // BooksEditor_Click takes EventArgs rather than RoutedEventArgs. Delegate parameter
            // contravariance still lets it bind to RoutedEventHandler.
            item1.DynamicButtonDescription.Click = new System.Windows.RoutedEventHandler(BooksEditor_Click);

            group1.ToolItems.Add(item1);

            CommandToolItem item2 = new CommandToolItem();
            item2.DynamicButtonDescription = new ToolButtonDefinition();
            item2.DynamicButtonDescription.Width = 50D;
            item2.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
            item2.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
            item2.DynamicButtonDescription.IsToggleable = false;

            item2.DynamicButtonDescription.Header = Resources.BooksConverterButtonHeader;
            item2.ToolTip = Resources.BooksConverterButtonTooltipText;

            item2.DynamicButtonDescription.UniqueName = BOOK_IMPORTER_NAME;

            item2.DynamicButtonDescription.Image = new Image();
            item2.DynamicButtonDescription.Image.BeginInit();
            // The importer button reuses BooksTools16 and BooksTools32, the same images reported
            // by ModuleImage and ModuleImageBig.
            item2.DynamicButtonDescription.Image.Source = (System.Windows.Media.ImageSource)CommonFunctions.GetImage(Resources.BooksTools16);
            item2.DynamicButtonDescription.Image.EndInit();

            item2.DynamicButtonDescription.LargeImage = new Image();
            item2.DynamicButtonDescription.LargeImage.BeginInit();
            item2.DynamicButtonDescription.LargeImage.Source = (System.Windows.Media.ImageSource)CommonFunctions.GetImage(Resources.BooksTools32);
            item2.DynamicButtonDescription.LargeImage.EndInit();

            item2.DynamicButtonDescription.Click = new System.Windows.RoutedEventHandler(BookConverter_Click);

            group1.ToolItems.Add(item2);

            #endregion
        }

        #region Events management

        /// <summary>
        /// Creates a new import window on every click and shows it modally. ShowDialog does not
        /// return until that window closes.
        /// </summary>
        private void BookConverter_Click(object sender, EventArgs e)
        {
            try
            {
                BooksImport bookConverter = new BooksImport();
                bookConverter.Owner = MainApplication;
                bookConverter.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }

        /// <summary>
        /// Opens a new editor window each time. Any prompt about unsaved edits comes from the
        /// editor's own Closing handler, not from here.
        /// </summary>
        void BooksEditor_Click(object sender, EventArgs e)
        {
            try
            {
                BooksEditor curDialog = new BooksEditor();
                curDialog.Owner = MainApplication;
                curDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }

        #endregion

        #endregion
    }
}
