/*
 * Plugin entry point that gives the host its metadata, one toolbar button and a dialog that
 * creates a book commentary. Module name, author, description and images come from the resource
 * file. The constructor builds the command strips before the host calls anything else. Initialize
 * stores the main window, and each click of the button opens a new CommentaryCreator dialog owned
 * by that window. Errors while opening the dialog go to the messenger instead of reaching the
 * host.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Component.BookCommentary.Creator.Properties;
using Component.BookCommentary.Creator.DockPanel;

#endregion Using Directives

namespace Component.BookCommentary.Creator
    {
    public class ComponentProxy : IPluginModule, IToolCommands
        {
        #region Constants

        /// <summary>
        /// Passed as the UniqueName of the single button built in CreateToolStrips.
        /// </summary>
        private const string BOOK_IMPORTER_NAME = "commentaryCreator";

        #endregion Constants

        #region Private Variables


        /// <summary>
        /// Built once in the constructor and returned as is by ToolStrips, so it is never null
        /// after construction.
        /// </summary>
        private Collection<CommandStrip> _toolStrips;

        /// <summary>
        /// Set by Initialize; CommentaryCreator_Click uses it as the owner of the dialog, so it is
        /// still unset for a click that comes before Initialize.
        /// </summary>
        private Window MainApplication
            {
            get;
            set;
            }

        #endregion Private Variables

        #region IPluginModule implementation

        /// <summary>
        /// Name of module
        /// </summary>
        public string ModuleName
            {
            get
                {
                return Resources.ModuleName;
                }
            }

        /// <summary>
        /// Version of module
        /// </summary>
        public string ModuleVersion
            {
            get
                {
                return GetType().Assembly.GetName().Version.ToString();
                }
            }

        /// <summary>
        /// Author
        /// </summary>
        public string Author
            {
            get
                {
                return Resources.ModuleAuthor;
                }
            }

        /// <summary>
        /// Description about the module
        /// </summary>
        public string Description
            {
            get
                {
                return Resources.ModuleDescription;
                }
            }

        /// <summary>
        /// Image of the module
        /// </summary>
        public BitmapImage ModuleImage
            {
            get
                {
                // Same resource as the button's small image in CreateToolStrips; ModuleImageBig
                // matches the button's large image.
                return CommonFunctions.GetImage(Resources.BooksCommentCreator16);
                }
            }

        /// <summary>
        /// Image of the module
        /// </summary>
        public BitmapImage ModuleImageBig
            {
            get
                {
                return CommonFunctions.GetImage(Resources.BooksCommentCreator32);
                }
            }

        public int LoadSequence
            {
            get
                {
                return 1000;
                }
            }

        #endregion IPluginModule implementation

        #region IToolCommands Implementation

        /// <summary>
        /// Tool strips this plugin provides, 0 to many
        /// TOP of page
        /// </summary>
        public Collection<CommandStrip> ToolStrips
            {
            get
                {
                // The same collection instance every time, so changes made by the host show up on
                // later reads.
                return _toolStrips;
                }
            }

        #endregion IToolCommands Implementation

        /// <summary>
        /// Building the strips here rather than in Initialize lets the host read ToolStrips before
        /// initialization.
        /// </summary>
        public ComponentProxy()
            {
            // create my commands
            this.CreateToolStrips();
            }

        /// <summary>
        /// Closing of the parent application.
        /// </summary>
        public void Closing()
            {
            }

        /// <summary>
        /// Initialize data
        /// </summary>
        public void Initialize(PluginInitData initData)
            {
            // Only the main window is kept from initData; it becomes the owner of the dialog on
            // each click.
            MainApplication = initData.MainApplication;
            }

        /// <summary>
        /// Init complete
        /// </summary>
        public void Initialized()
            {
            }

        /// <summary>
        /// Create the toolstrips this plugin supports
        /// </summary>
        private void CreateToolStrips()
            {
            // One strip holding one group holding one button is the whole command set of this
            // plugin.
            this._toolStrips = new Collection<CommandStrip>();
            CommandStrip toolStrip = new CommandStrip
            {
                Name = Resources.BooksToolsCommandStripName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0
            };
            // The strip goes into the collection before its groups are filled; the collection
            // holds the reference, so the later changes still show.
            _toolStrips.Add(toolStrip);
            toolStrip.ToolGroupType = ToolGroupType.Tools;
            toolStrip.ToolGroups = new Collection<ToolGroup>();
            ToolGroup toolGroup = new ToolGroup
            {
                Name = Resources.BooksToolsGroupName
            };
            toolStrip.ToolGroups.Add(toolGroup);
            toolGroup.ToolItems = new Collection<CommandToolItem>();

            CommandToolItem toolItem = new CommandToolItem
            {
                DynamicButtonDescription =
                    new ToolButtonDefinition
                    {
                        Width = 50.0,
                        ImagePosition = ButtonImagePosition.Top,
                        PartVisibility = ButtonPartVisibility.ImageAndText,
                        IsToggleable = false,
                        Header = Resources.BooksConverterButtonHeader,
                        // allows for calling somewhere else
                        UniqueName = BOOK_IMPORTER_NAME
                    },
                ToolTip = Resources.BooksConverterButtonTooltipText
            };

            // Small and large images use separate Image elements because a WPF element can have
            // only one visual parent; BeginInit and EndInit wrap each Source assignment in a
            // single initialization.
            toolItem.DynamicButtonDescription.Image = new Image();
            toolItem.DynamicButtonDescription.Image.BeginInit();
            toolItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.BooksCommentCreator16);
            toolItem.DynamicButtonDescription.Image.EndInit();
            toolItem.DynamicButtonDescription.LargeImage = new Image();
            toolItem.DynamicButtonDescription.LargeImage.BeginInit();
            toolItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.BooksCommentCreator32);
            toolItem.DynamicButtonDescription.LargeImage.EndInit();
            // Each click of the button runs CommentaryCreator_Click.
            toolItem.DynamicButtonDescription.Click = this.CommentaryCreator_Click;

            toolGroup.ToolItems.Add(toolItem);
            }

        /// <summary>
        /// Clicked on the commentary creator
        /// </summary>
        private void CommentaryCreator_Click(object sender, EventArgs e)
            {
            try
                {
                // A new dialog is made on every click, owned by the main window so it stays above
                // it.
                var commentaryCreator = new CommentaryCreator
                {
                    Owner = MainApplication
                };
                // ShowDialog blocks until the window closes, and the whole import runs while it is
                // open.
                commentaryCreator.ShowDialog();
                }
            catch (Exception ex)
                {
                // Failures are reported through the messenger under the module name instead of
                // being left to the host.
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
                }
            }
        }
    }
