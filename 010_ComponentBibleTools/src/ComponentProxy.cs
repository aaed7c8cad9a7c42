using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

using Component.BibleTools.Controls;
using Component.BibleTools.Properties;

namespace Component.BibleTools
{
    /// <summary>
    /// Plug-in entry point: one command strip whose buttons open the Bible text editor and the
    /// Bible text converter as modal dialogs owned by the main window.
    /// </summary>
    public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
    {
        private const string BIBLE_EDITOR_NAME = "bibleTextEditor";
        private const string BIBLE_CONVERTER_NAME = "bibleTextConverter";
        private Collection<CommandStrip> _toolStrips;

        private Window MainApplication { get; set; }

        public string ModuleName { get { return Resources.ModuleName; } }
        public string ModuleVersion { get { return GetType().Assembly.GetName().Version.ToString(); } }
        public string Author { get { return Resources.ModuleAuthor; } }
        public string Description { get { return Resources.ModuleDescription; } }
        public BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Resources.BibleTools16); } }
        public BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Resources.BibleTools32); } }
        public int LoadSequence { get { return 1000; } }
        public Collection<CommandStrip> ToolStrips { get { return _toolStrips; } }

        public ComponentProxy()
        {
            CreateToolStrips();
        }

        public void Closing() { }
        public void Initialize(PluginInitData initData) { MainApplication = initData.MainApplication; }
        public void Initialized() { }

        private void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();
            CommandStrip strip = new CommandStrip
            {
                Name = Resources.CommandStripName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0,
                ToolGroupType = ToolGroupType.Tools,
                ToolGroups = new Collection<ToolGroup>()
            };
            _toolStrips.Add(strip);
            ToolGroup group = new ToolGroup { Name = Resources.ToolGroupName, ToolItems = new Collection<CommandToolItem>() };
            strip.ToolGroups.Add(group);

            group.ToolItems.Add(CreateButton(BIBLE_EDITOR_NAME, Resources.BibleEditorButtonHeaderText, Resources.BibleEditorTooltipText,
                                             Resources.BibleEdit16, Resources.BibleEdit32, BibleEditor_Click));
            group.ToolItems.Add(CreateButton(BIBLE_CONVERTER_NAME, Resources.BibleConverterButtonHeaderText, Resources.BibleConverterTooltipText,
                                             Resources.BibleTools16, Resources.BibleTools32, BibleConverter_Click));
        }

        private static CommandToolItem CreateButton(string name, string header, string toolTip, Bitmap image, Bitmap largeImage, RoutedEventHandler click)
        {
            CommandToolItem item = new CommandToolItem
            {
                DynamicButtonDescription = new ToolButtonDefinition
                {
                    Width = 50,
                    ImagePosition = ButtonImagePosition.Top,
                    PartVisibility = ButtonPartVisibility.ImageAndText,
                    IsToggleable = false,
                    Header = header,
                    UniqueName = name,
                    Image = new System.Windows.Controls.Image(),
                    LargeImage = new System.Windows.Controls.Image(),
                    Click = click
                },
                ToolTip = toolTip
            };
            item.DynamicButtonDescription.Image.BeginInit();
            item.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(image);
            item.DynamicButtonDescription.Image.EndInit();
            item.DynamicButtonDescription.LargeImage.BeginInit();
            item.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(largeImage);
            item.DynamicButtonDescription.LargeImage.EndInit();
            return item;
        }

        /// <summary>
        /// Present window for importing Bible texts
        /// </summary>
        private void BibleConverter_Click(object sender, EventArgs e)
        {
            try
            {
                new BibleTextConverter { Owner = MainApplication }.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }

        /// <summary>
        /// Present window for editing the Bible texts and details
        /// </summary>
        private void BibleEditor_Click(object sender, EventArgs e)
        {
            try
            {
                new BibleTextEditor { Owner = MainApplication }.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }
    }
}
