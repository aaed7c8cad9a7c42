/*
 * Registers the dictionary tools as a host plugin and adds their toolbar buttons. The constructor
 * builds one command strip with one tool group holding two buttons, so ToolStrips is filled before
 * the host calls Initialize. Initialize stores the host window. Each button's click handler later
 * makes that window the owner of a modal dialog: one for editing dictionaries, one for importing
 * them. Any exception while opening or running a dialog goes to MessengerInfoMessage under the
 * module name rather than out to the host.
 */
namespace Component.DictionaryTools
{
	using Bible.Common;
	using Bible.Common.Actions;
	using Bible.Module.Common.Plugin;
	using Bible.Module.Common.Plugin.Commands;
	using System;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Gives the host its module metadata, its toolbar layout and its click handlers, all from one
	/// object.
	/// </summary>
	public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
	{
		private const string DICTIONARY_EDITOR_NAME = "dictionaryConverter";
		private const string DICTIONARY_CONVERTER_NAME = "dictionaryConverter";
		private const string DICTIONARY_IMPORTER_NAME = "dictionaryImporter";

		/// <summary>
		/// Created once in the constructor and never replaced; ToolStrips returns this same
		/// collection.
		/// </summary>
		private Collection<CommandStrip> _toolStrips;

		/// <summary>
		/// Null until Initialize runs; the click handlers use it as the Owner of the dialogs they
		/// open.
		/// </summary>
		private Window MainApplication { get; set; }

		public string ModuleName
		{
			get { return Properties.Resources.ModuleName; }
		}

		public string ModuleVersion
		{
			get { return this.GetType().Assembly.GetName().Version.ToString(); }
		}

		public string Author
		{
			get { return Properties.Resources.ModuleAuthor; }
		}

		public string Description
		{
			get { return Properties.Resources.ModuleDescription; }
		}

		public System.Windows.Media.Imaging.BitmapImage ModuleImage
		{
			get { return CommonFunctions.GetImage(Properties.Resources.DictionaryTools16); }
		}

		public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
		{
			get { return CommonFunctions.GetImage(Properties.Resources.DictionaryTools32); }
		}

		public int LoadSequence
		{
			get { return 1000; }
		}

		public Collection<CommandStrip> ToolStrips
		{
			get { return _toolStrips; }
		}

		/// <summary>
		/// Builds the toolbar layout at construction, so the host can read ToolStrips before any
		/// other call.
		/// </summary>
		public ComponentProxy()
		{
			this.CreateToolStrips();
		}

		public void Closing()
		{
		}

		/// <summary>
		/// Only keeps the main window; initData must be non-null because it is dereferenced without
		/// a check.
		/// </summary>
		public void Initialize(PluginInitData initData)
		{
			this.MainApplication = initData.MainApplication;
		}

		public void Initialized()
		{
		}

		/// <summary>
		/// Builds the tree strip → group → items; each child collection is created right before its
		/// first Add, since none exist beforehand.
		/// </summary>
		private void CreateToolStrips()
		{
			// ToolStrips 
            _toolStrips = new Collection<CommandStrip>();

            CommandStrip cmds;
            ToolGroup toolGroup;
            CommandToolItem dictionaryEditor;
            CommandToolItem dictionaryConverter;
		    string dictionaryToolsCommmandStripName = Properties.Resources.DictionaryToolsCommandStripName;
		    string dictionaryToolsGroupName = Properties.Resources.DictionaryToolsGroupName;

            // Asks for the first slot in the top toolbar row; the host decides the final
            // placement.
            cmds = new CommandStrip
                       {
                           Name = dictionaryToolsCommmandStripName,
                           LocationDesiredSequence = 1,
                           LocationDesiredRow = 0,
                       };
            _toolStrips.Add(cmds);

            // The strip goes to the Tools area of the toolbar.
            cmds.ToolGroupType = ToolGroupType.Tools;
            cmds.ToolGroups = new Collection<ToolGroup>();

            toolGroup = new ToolGroup
                            {
                                Name = dictionaryToolsGroupName,   
                            };
            cmds.ToolGroups.Add(toolGroup);

            toolGroup.ToolItems = new Collection<CommandToolItem>();
            dictionaryEditor = new CommandToolItem();
            toolGroup.ToolItems.Add(dictionaryEditor);

            // Both buttons use the same shape: 50 wide, image above the text, and a plain click
            // rather than a toggle.
            dictionaryEditor.DynamicButtonDescription = new ToolButtonDefinition
                                                            {
                                                                Width = 50,
                                                                ImagePosition = ButtonImagePosition.Top,
                                                                PartVisibility = ButtonPartVisibility.ImageAndText,
                                                                IsToggleable = false
                                                            };
            dictionaryEditor.DynamicButtonDescription.Header = Properties.Resources.DictionaryEditorButtonHeader;
            dictionaryEditor.ToolTip = Properties.Resources.DictionaryEditorButtonTooltipText;
			dictionaryEditor.DynamicButtonDescription.UniqueName = DICTIONARY_EDITOR_NAME;
            // The small and large images are each set inside BeginInit/EndInit, so Source is
            // applied as one initialization step.
            dictionaryEditor.DynamicButtonDescription.Image = new Image();
            dictionaryEditor.DynamicButtonDescription.Image.BeginInit();
            dictionaryEditor.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.DictionaryEdit16);
            dictionaryEditor.DynamicButtonDescription.Image.EndInit();
            dictionaryEditor.DynamicButtonDescription.LargeImage = new Image();
            dictionaryEditor.DynamicButtonDescription.LargeImage.BeginInit();
            dictionaryEditor.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.DictionaryEdit32);
            dictionaryEditor.DynamicButtonDescription.LargeImage.EndInit();
            // Wiring the handler here is what links this button to the editor dialog.
            dictionaryEditor.DynamicButtonDescription.Click = this.DictionaryEditor_Click;

            dictionaryConverter = new CommandToolItem();
            toolGroup.ToolItems.Add(dictionaryConverter);

            dictionaryConverter.DynamicButtonDescription = new ToolButtonDefinition
            {
                Width = 50,
                ImagePosition = ButtonImagePosition.Top,
                PartVisibility = ButtonPartVisibility.ImageAndText,
                IsToggleable = false
            };
            dictionaryConverter.DynamicButtonDescription.Header = Properties.Resources.DictionaryConverterButtonHeader;
            dictionaryConverter.ToolTip = Properties.Resources.DictionaryConverterButtonTooltipText;
            // The second button takes its unique name from the importer constant and opens the
            // import dialog.
            dictionaryConverter.DynamicButtonDescription.UniqueName = DICTIONARY_IMPORTER_NAME;
            dictionaryConverter.DynamicButtonDescription.Image = new Image();
            dictionaryConverter.DynamicButtonDescription.Image.BeginInit();
            dictionaryConverter.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.DictionaryTools16);
            dictionaryConverter.DynamicButtonDescription.Image.EndInit();
            dictionaryConverter.DynamicButtonDescription.LargeImage = new Image();
            dictionaryConverter.DynamicButtonDescription.LargeImage.BeginInit();
            dictionaryConverter.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.DictionaryTools32);
            dictionaryConverter.DynamicButtonDescription.LargeImage.EndInit();
            dictionaryConverter.DynamicButtonDescription.Click = this.BibleConverter_Click;
		}

		/// <summary>
		/// Opens the import dialog modally; ShowDialog blocks until the user closes it, and any
		/// exception from construction or display is sent as a message under the module name.
		/// </summary>
		private void BibleConverter_Click(object sender, EventArgs e)
		{
			try
			{
				var dictConvDlg = new DockPanel.DictionaryImport();
				dictConvDlg.Owner = this.MainApplication;
				dictConvDlg.ShowDialog();
			}
			catch (Exception ex)
			{
				MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, ex);
			}
		}

		/// <summary>
		/// Same pattern as the import handler, but for the editor dialog.
		/// </summary>
		private void DictionaryEditor_Click(object sender, EventArgs e)
		{
			try
			{
				var dictEditDlg = new DockPanel.DictionaryEditor();
				dictEditDlg.Owner = this.MainApplication;
				dictEditDlg.ShowDialog();
			}
			catch (Exception ex)
			{
				MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, ex);
			}
		}
	}
}
