/*
 * Registers a commentary-tools plugin with the host program. It offers two modal dialogs, one for
 * editing commentaries and one for importing them. The constructor builds one command strip
 * holding one tool group with two buttons, and the host reads it through ToolStrips. Each button's
 * click handler opens its dialog with MainApplication as owner, so Initialize should run before
 * any click. Until then the owner is null. Any exception thrown while a dialog is created or shown
 * is caught and sent through MessengerInfoMessage under the module name.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;

using Bible.Common.Data;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Common;

using Component.CommentaryTools.Properties;
using Component.CommentaryTools.DockPanel;
using System.Windows.Controls;
using System.Windows;

namespace Component.CommentaryTools
{
    public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
    {
        /// <summary>
        /// Unique names handed to the host for the buttons: the editor button uses
        /// DICTIONARY_EDITOR_NAME and the import button uses DICTIONARY_IMPORTER_NAME.
        /// </summary>
        private const string DICTIONARY_EDITOR_NAME = "commentaryConverter";
        private const string DICTIONARY_CONVERTER_NAME = "commentaryConverter";
        private const string DICTIONARY_IMPORTER_NAME = "commentaryImporter";
        /// <summary>
        /// Filled once by CreateToolStrips in the constructor and returned unchanged by ToolStrips,
        /// so the host always gets this same instance.
        /// </summary>
        private Collection<CommandStrip> _toolStrips;

        // -- Private properties

        #region Private properties
        private Window MainApplication { get; set; }
        #endregion



        // -- Private methods

        #region Private methods

        private void CreateToolStrips()
        {
            // Builds the hierarchy strip, group, items; the strip is added to _toolStrips before
            // its groups are filled, and because it is the same object, the later additions still
            // show through the collection.
            _toolStrips = new Collection<CommandStrip>();
            // Desired placement values that the host reads when arranging strips.
            CommandStrip strip1 = new CommandStrip
            {
                Name = Resources.CommandStripName, 
                LocationDesiredSequence = 1, 
                LocationDesiredRow = 0
            };
            _toolStrips.Add(strip1);
            strip1.ToolGroupType = ToolGroupType.Tools;
            strip1.ToolGroups = new Collection<ToolGroup>();
            ToolGroup group1 = new ToolGroup { Name = Resources.ToolGroupName };
            strip1.ToolGroups.Add(group1);
            group1.ToolItems = new Collection<CommandToolItem>();
            // Editor button: 50 wide, image above its text, not toggleable, and a click runs
            // CommentaryEditor_Click.
            CommandToolItem item1 = new CommandToolItem
            {
                DynamicButtonDescription = new ToolButtonDefinition
                {
                    Width = 50,
                    ImagePosition = ButtonImagePosition.Top,
                    PartVisibility = ButtonPartVisibility.ImageAndText,
                    IsToggleable = false,
                    Header = Resources.CommentaryEditorButtonHeaderText,
                    UniqueName = DICTIONARY_EDITOR_NAME,
                    Image = new Image(),
                    LargeImage = new Image(),
                    Click = CommentaryEditor_Click
                },
                ToolTip = Resources.CommentaryEditorTooltipText
            };
            // Each Image control is filled between BeginInit and EndInit: the small image from
            // CommentaryEdit16 and the large one from CommentaryEdit32.
            item1.DynamicButtonDescription.Image.BeginInit();
            item1.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.CommentaryEdit16);
            item1.DynamicButtonDescription.Image.EndInit();
            item1.DynamicButtonDescription.LargeImage.BeginInit();
            item1.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.CommentaryEdit32);
            item1.DynamicButtonDescription.LargeImage.EndInit();
            group1.ToolItems.Add(item1);

            // Import button with the same layout; a click runs BibleConverter_Click, which opens
            // CommentaryImport.
            CommandToolItem item3 = new CommandToolItem
            {
                DynamicButtonDescription = new ToolButtonDefinition
                {
                    Width = 50,
                    ImagePosition = ButtonImagePosition.Top,
                    PartVisibility = ButtonPartVisibility.ImageAndText,
                    IsToggleable = false,
                    Header = Resources.CommentaryConverterButtonHeaderText,
                    UniqueName = DICTIONARY_IMPORTER_NAME,
                    Image = new Image(),
                    LargeImage = new Image(),
                    Click = BibleConverter_Click
                },
                ToolTip = Resources.CommentaryConverterTooltipText
            };
            // Same image setup as the editor button, using the CommentaryTools16 and
            // CommentaryTools32 resources.
            item3.DynamicButtonDescription.Image.BeginInit();
            item3.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.CommentaryTools16);
            item3.DynamicButtonDescription.Image.EndInit();
            item3.DynamicButtonDescription.LargeImage.BeginInit();
            item3.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.CommentaryTools32);
            item3.DynamicButtonDescription.LargeImage.EndInit();
            group1.ToolItems.Add(item3);
        }
        #endregion

        // -- Interface IModule

        #region Interface IModule
        public string ModuleName { get { return Resources.ModuleName; } }

        public string ModuleVersion { get { return GetType().Assembly.GetName().Version.ToString(); } }

        public string Author { get { return Resources.ModuleAuthor; } }

        public string Description { get { return Resources.ModuleDescription; } }

        /// <summary>
        /// Same small resource as the import button's image.
        /// </summary>
        public BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(Resources.CommentaryTools16);
            }
        }

        /// <summary>
        /// Same large resource as the import button's large image.
        /// </summary>
        public BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Resources.CommentaryTools32);
            }
        }

        /// <summary>
        /// Fixed value that the host reads to order module loading.
        /// </summary>
        public int LoadSequence
        {
            get
            {
                return 1000;
            }
        }

        /// <summary>
        /// Building the strips here means ToolStrips is ready as soon as the object exists, before
        /// Initialize runs.
        /// </summary>
        public ComponentProxy()
        {
            CreateToolStrips();
        }

        /// <summary>
        /// Called when the Bible program is about to close.
        /// </summary>
        public void Closing()
        {
        }


        /// <summary>
        /// Initialize from main program.
        /// </summary>
        public void Initialize(PluginInitData initData)
        {
            // Kept as Owner for both dialogs; before this call it is null.
            MainApplication = initData.MainApplication;
        }

        /// <summary>
        /// Main program completed with initializing
        /// </summary>
        public void Initialized()
        {
        }
        #endregion



        #region Commands
        /// <summary>
        /// Returns the collection built in the constructor.
        /// </summary>
        public Collection<CommandStrip> ToolStrips { get { return _toolStrips; } }


        // -- Private methods

        #region Private methods

        /// <summary>
        /// Present window for importing commentaries
        /// </summary>
        private void BibleConverter_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the import window closes; an exception is reported rather
            // than passed back to the host.
            try
            {
                CommentaryImport imp = new CommentaryImport { Owner = MainApplication };
                imp.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }


        /// <summary>
        /// Present window for editing the commentary files
        /// </summary>
        private void CommentaryEditor_Click(object sender, EventArgs e)
        {
            // Same pattern as the import handler, for the editor window.
            try
            {
                CommentaryEditor bibEditor = new CommentaryEditor { Owner = MainApplication };
                bibEditor.ShowDialog();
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
