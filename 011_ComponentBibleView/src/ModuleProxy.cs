/*
 * Hosts the Bible text view inside the application's docking and toolbar framework. The
 * constructor loads saved settings from an XML file, finds view plug-ins derived from
 * BibleViewBase and picks the active view type. It then builds two command strips whose buttons
 * drive the event handlers further down. Open requests for Bible locations arrive through
 * MessengerOpenDocument and are rendered into the view document currently held in _viewDocument;
 * after each display the neighbouring chapters are recalculated so the previous and next buttons
 * know where to go. Closing writes the view type, line-wrap state and display definition back to
 * the same file.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.Configuration;
using Bible.Module.Common.Plugin.CommonCommands;
using Component.BibleView.Configuration;
using Component.BibleView.Controls;
using Component.BibleView.ViewPlugin;
using Source.BibleData;
using System.Reflection;
using System.Windows.Controls;
using Component.BibleView.Objects;

namespace Component.BibleView
{
  /// <summary>
  /// Represents Module proxy class.
  /// </summary>
  public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISubPluginInfo, ISupportedCommonCommands
  {
    #region Constants and Fields

    /// <summary>
    /// File name of the saved ViewConfiguration, combined with the user's local settings folder; it
    /// is read once in the constructor and rewritten in Closing.
    /// </summary>
    private const string CONFIGURATION_FILE = "Component.BibleView.xml";
    /// <summary>
    /// Panel name passed to the host with every show or hide request raised by
    /// CreateOrShowHideView.
    /// </summary>
    private const string VIEW_MANAGER_PANEL_NAME = "bibleViewContainer";
    /// <summary>
    /// Unique names of the New and Clone buttons in the first tool strip.
    /// </summary>
    private const string VIEW_MANAGER_BUTTON_NEW_VIEW = "buttonNewView";
    private const string VIEW_MANAGER_BUTTON_CLONE_VIEW = "buttonCloneView";

    /// <summary>
    /// Toolbar items kept as fields because their enabled and checked states change after creation,
    /// driven by panel callbacks, open requests and
    /// CalculateNextAndPreviousLocationsForCurrentDocument.
    /// </summary>
    private CommandToolItem _bibleViewCloneCommandDef;
    private CommandToolItem _lineWrapCommandDef;
    private CommandToolItem _prevChapterCommandDef;
    private CommandToolItem _nextChapterCommandDef;
    /// <summary>
    /// Navigation targets cached by CalculateNextAndPreviousLocationsForCurrentDocument and read by
    /// NextChapter_Click and PreviousChapter_Click. Null means there is no chapter in that
    /// direction, and the matching button is then disabled.
    /// </summary>
    private VerseNumber _calculatedNextChapterToNavigate;
    private VerseNumber _calculatedPreviousChapterToNavigate;

    /// <summary>
    /// The view document that commands act on. DocumentNewView_Click replaces it, and so does
    /// ActiveContentChange when a container of another document becomes active. Earlier documents
    /// stay reachable through their containers' ParentViewDocument.
    /// </summary>
    private ViewDocument _viewDocument;
    private Collection<CommandStrip> _toolStrips;
    private Collection<IConfigurationPage> _configurationPages;

    /// <summary>
    /// View plug-ins in the loader's order. The handlers cast every entry to BibleViewBase, and the
    /// first entry is the fallback view type.
    /// </summary>
    private Collection<IPluginInfo> _viewPlugins;
    /// <summary>
    /// View type used when a container is created or switched, saved on close as its full type
    /// name; it stays null only when no plug-in was found.
    /// </summary>
    private Type _currentViewType;
    /// <summary>
    /// Rebuilt on every read of CommonCommands.
    /// </summary>
    private Collection<SupportedCommand> _commonCommands;

    #endregion Constants and Fields

    /// <summary>
    /// Module constructor
    /// </summary>
    public ModuleProxy()
    {
      // Has to run first. It leaves BibleViewConfiguration set on every path, falling back to
      // defaults if the file is missing or unreadable. The plug-in selection, CreateToolStrips and
      // the new ViewDocument below all read that property.
      this.ReadConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));

      // Finds plug-ins deriving from BibleViewBase under the application root; the first in the
      // returned order is the default unless the saved configuration names another.
      _viewPlugins = PluginLoader.GetOrderedPluginCollections(typeof(BibleViewBase), CommonFunctions.GetApplicationRootFolder());
      if (_viewPlugins.Count > 0)
      {
        _currentViewType = _viewPlugins[0].GetType();
      }

      foreach (IPluginInfo info in _viewPlugins)
      {
        // Compares Type.ToString(), the full type name, which is the same form WriteConfiguration
        // stores, so a saved view survives a restart. If no plug-in matches, the first one stays
        // selected.
        if (info.GetType().ToString().Equals(this.BibleViewConfiguration.DefaultViewType))
        {
          _currentViewType = info.GetType();
          break;
        }
      }

      // Built before the event subscriptions below, because those handlers use the command fields
      // created here.
      this.CreateToolStrips();
      _viewDocument = new ViewDocument();
      _viewDocument.DisplayConfiguration = this.BibleViewConfiguration.BibleViewDefenition;

      // From here on the module reacts to open requests from any module and to changes of the
      // selected Bibles in the shared settings bucket.
      MessengerOpenDocument.OpenDocument += this.MessengerOpenDocument_OpenDocument;
      SettingsBucket.DataBucket.SettingsBucketChanged += this.DataBucket_SettingsBucketChanged;
    }

    #region Delegates and Events

    /// <summary>
    /// Occures when a view panel should be shown or hidden.
    /// </summary>
    public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

    #endregion Delegates and Events

    #region Public properties

    /// <summary>
    /// Gets unique module name, that is used internally by the application.
    /// </summary>
    public string ModuleName
    {
      get { return Component.BibleView.Properties.Resources.ModuleName; }
    }

    /// <summary>
    /// Gets module version.
    /// </summary>
    public string ModuleVersion
    {
      // Version of the assembly that contains this module class.
      get { return this.GetType().Assembly.GetName().Version.ToString(); }
    }

    /// <summary>
    /// Gets module author.
    /// </summary>
    public string Author
    {
      get { return Component.BibleView.Properties.Resources.ModuleAuthor; }
    }

    /// <summary>
    /// Gets module description.
    /// </summary>
    public string Description
    {
      get { return Component.BibleView.Properties.Resources.ModuleDescription; }
    }

    /// <summary>
    /// Represent module image (32x32).
    /// </summary>
    public BitmapImage ModuleImage
    {
      get { return CommonFunctions.GetImage(Component.BibleView.Properties.Resources.BookView16); }
    }

    /// <summary>
    /// Represent module image (64x64).
    /// </summary>
    public BitmapImage ModuleImageBig
    {
      get { return CommonFunctions.GetImage(Component.BibleView.Properties.Resources.BookView32); }
    }

    /// <summary>
    /// Gets the load sequence.
    /// </summary>
    public int LoadSequence
    {
      get { return 0; }
    }
    /// <summary>
    /// Gets sub plugins or addins
    /// </summary>
    public Collection<IPluginInfo> SubAddins
    {
      get
      {
        // Copies the plug-ins into a new collection, so a caller that changes the result does not
        // alter _viewPlugins.
        Collection<IPluginInfo> infos = new Collection<IPluginInfo>();
        foreach (IPluginInfo info in _viewPlugins)
        {
          infos.Add(info);
        }

        return infos;
      }
    }

    /// <summary>
    /// Gets CommandStrips (Tool strips) (if such required)
    /// </summary>
    public Collection<CommandStrip> ToolStrips
    {
      get { return _toolStrips; }
    }

    /// <summary>
    /// Gets CurrentDocument. Represents VerseNumber in BiblePlugin module.
    /// </summary>
    public override object CurrentDocument
    {
      // Location shown by the currently held view document, so it follows whichever document was
      // last created or activated.
      get { return _viewDocument.CurrentVerseLocation; }
    }

    /// <summary>
    /// Proides local configuration definition. E.g. configuration that is shown in configuration dialogs.
    /// </summary>
    public Collection<IConfigurationPage> ConfigurationPages
    {
      get 
      {
        // Every read builds a new configuration control bound to the current display definition,
        // subscribes to its change event and replaces the earlier collection.
        _configurationPages = new Collection<IConfigurationPage>();
        Component.BibleView.Controls.BibleViewConfig configurationControl =
          new Component.BibleView.Controls.BibleViewConfig(this.BibleViewConfiguration.BibleViewDefenition);
        configurationControl.DisplayConfigurationChanged += new DisplayConfigurationChangedEventHandler(configurationControl_DisplayConfigurationChanged);
        _configurationPages.Add(configurationControl);
        return _configurationPages; 
      }
    }

    /// <summary>
    /// Deserialized in the constructor, updated by the configuration page and the line-wrap toggle,
    /// and serialized in Closing.
    /// </summary>
    private ViewConfiguration BibleViewConfiguration { get; set; }
    #endregion Public properties

    #region Implemented region - IPluginModule

    /// <summary>
    /// Initializes module.
    /// </summary>
    /// <param name="initData">Module initialization data.</param>
    public void Initialize(PluginInitData initData)
    {
    }

    /// <summary>
    /// Is called when module completed the initialization.
    /// </summary>
    public void Initialized()
    {
      // Brings the line-wrap toggle into line with the saved configuration once the host reports
      // that initialization is complete.
      _lineWrapCommandDef.IsChecked = this.BibleViewConfiguration.LineWrap;
    }

    /// <summary>
    /// Is called just before the application starts closing itself.
    /// </summary>
    public void Closing()
    {
      // Saves the configuration; the boolean result is ignored because WriteConfiguration reports
      // its own failures.
      this.WriteConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
    }
    #endregion Implemented region - IPluginModule

    #region Implemented region - BaseDockPanelProxy

    /// <summary>
    /// Called when dock panel was closing.
    /// </summary>
    /// <param name="window">The closing control.</param>
    public override void WindowClosing(Control window)
    {
      ((ViewContainer)window).ParentViewDocument.RemoveViewContainer((ViewContainer)window);
      // After the last container of the current document is removed there is nothing left for the
      // view commands to act on, so all four are disabled.
      if (_viewDocument.GetCurrent() == null)
      {
        _lineWrapCommandDef.IsEnabled = false;
        _bibleViewCloneCommandDef.IsEnabled = false;
        _prevChapterCommandDef.IsEnabled = false;
        _nextChapterCommandDef.IsEnabled = false;
      }

      foreach (IPluginInfo info in _viewPlugins)
      {
        // Unchecks the activating button of the plug-in whose type matches the view in the closing
        // container; buttons without controls are skipped.
        if (((BibleViewBase)info).GetType() == ((ViewContainer)window).CurrentView.GetType()
          && ((BibleViewBase)info).ActivatingButton.HasControls == true)
        {
          ((BibleViewBase)info).ActivatingButton.IsChecked = false;
        }
      }
    }

    /// <summary>
    /// Called when Panels show was requested
    /// </summary>
    public override void RequestShowPanels()
    {
      // With no current view the four view commands are disabled and nothing else changes.
      if (_viewDocument.GetCurrent() == null)
      {
        _prevChapterCommandDef.IsEnabled = false;
        _nextChapterCommandDef.IsEnabled = false;
        _lineWrapCommandDef.IsEnabled = false;
        _bibleViewCloneCommandDef.IsEnabled = false;
        return;
      }

      // Previous and next are left alone here; their state comes from the last chapter
      // calculation.
      _lineWrapCommandDef.IsEnabled = true;
      _bibleViewCloneCommandDef.IsEnabled = true;
    }    

    /// <summary>
    /// Called when the active panel content changes.
    /// </summary>
    /// <param name="control">The panel control.</param>
    /// <param name="panelName">The panel name.</param>
    /// <param name="isVisible">Whether the panel became visible.</param>
    /// <param name="isDocumentView">Whether the panel is a document view.</param>
    public override void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView)
    {
      // Null when the activated panel is not a Bible view container. In that case a visible panel
      // only clears the plug-in buttons, and the held document stays unchanged.
      ViewContainer viewContainer = control as ViewContainer;
      if (isVisible)
      {
        // Makes the activating buttons reflect the newly visible container. All buttons with
        // controls are cleared first, then the one whose plug-in type equals the container's view
        // type is checked and becomes _currentViewType.
        foreach (IPluginInfo info in _viewPlugins)
        {
          if (((BibleViewBase)info).ActivatingButton.HasControls)
          {
            ((BibleViewBase)info).ActivatingButton.IsChecked = false;
            if (viewContainer != null && ((BibleViewBase)info).GetType() == viewContainer.CurrentView.GetType())
            {
              ((BibleViewBase)info).ActivatingButton.IsChecked = isVisible;
              if (viewContainer != null && isVisible)
              {
                _currentViewType = info.GetType();
              }
            }
          }
        }
      }

      // Runs only when focus moves to a container of a different ViewDocument. The module then
      // adopts that document, marks the container active and applies _currentViewType to it. It
      // also resynchronizes the line-wrap toggle and the chapter navigation with that document's
      // state.
      if (viewContainer != null && isVisible && _viewDocument != viewContainer.ParentViewDocument)
      {
        _viewDocument = viewContainer.ParentViewDocument;
        _viewDocument.SetActiveViewContainer(viewContainer);
        _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
        _lineWrapCommandDef.IsChecked = _viewDocument.LineWrap;
        this.CalculateNextAndPreviousLocationsForCurrentDocument();
        _bibleViewCloneCommandDef.IsEnabled = true;
      }
    }

    #endregion Implemented region - BaseDockPanelProxy

    #region private methods

    /// <summary>
    /// Raises DockPanelShowHide for the current view and creates a first container when the
    /// document has none. Nothing happens when no handler is attached to the event.
    /// </summary>
    private void CreateOrShowHideView(bool makeVisible)
    {
      if (DockPanelShowHide != null)
      {
        // Tab icon for the panel, built fresh for each request.
        Image tabIcon = new Image();
        tabIcon.BeginInit();
        tabIcon.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.View16);
        tabIcon.Stretch = System.Windows.Media.Stretch.None;
        tabIcon.EndInit();

        UserControl currentView = _viewDocument.GetCurrent();
        if (currentView == null) // created new view. i.e. bible text is not yet loaded!
        {
          // A new container starts from the saved line-wrap setting. Both the toggle and the
          // document are set before the container is created.
          _lineWrapCommandDef.IsChecked = this.BibleViewConfiguration.LineWrap;
          _viewDocument.LineWrap = _lineWrapCommandDef.IsChecked;
          // The returned container is the control handed to the host below.
          currentView = _viewDocument.CreateViewContainer(_currentViewType);
          // Checks only the activating button of the plug-in whose type equals _currentViewType
          // and clears the others.
          foreach (IPluginInfo info in _viewPlugins)
          {
            if (info.GetType() == _currentViewType)
            {
              ((BibleViewBase)info).ActivatingButton.IsChecked = true;
            }
            else
            {
              ((BibleViewBase)info).ActivatingButton.IsChecked = false;
            }
          }
        }

        // Passing true as the last argument, together with every AllowDockType flag, hands the panel to
        // the host under the name VIEW_MANAGER_PANEL_NAME.
        DockPanelShowHide(this, new PanelCreationEventArgs(currentView,
          makeVisible,
          Component.BibleView.Properties.Resources.TabName, tabIcon,
            AllowDockType.Left | AllowDockType.Right | AllowDockType.Top | AllowDockType.Bottom | AllowDockType.Center,
            VIEW_MANAGER_PANEL_NAME,
            true));
      }
    }

    #region Commands creation
    /// <summary>
    /// Builds two command strips. The first holds New, Clone and one activating button per view
    /// plug-in, together with the local configuration dialog definition. The second holds line
    /// wrap, previous chapter and next chapter. Click handlers are wired here and the item fields
    /// are assigned here, so this has to run before any handler or panel callback.
    /// </summary>
    private void CreateToolStrips()
    {
      _toolStrips = new Collection<Bible.Module.Common.Plugin.Commands.CommandStrip>();
      CommandStrip toolStrip = new CommandStrip();
      toolStrip.Name = Component.BibleView.Properties.Resources.BibleViewToolsName;
      // Both strips request sequence 1 in row 0.
      toolStrip.LocationDesiredSequence = 1;
      toolStrip.LocationDesiredRow = 0;
      _toolStrips.Add(toolStrip);
      toolStrip.ToolGroupType = ToolGroupType.Bible;
      toolStrip.ToolGroups = new Collection<ToolGroup>();

      ToolGroup newViewButtonGroup = new ToolGroup();
      newViewButtonGroup.Name = Component.BibleView.Properties.Resources.NewViewToolGroupName;
      toolStrip.ToolGroups.Add(newViewButtonGroup);
      newViewButtonGroup.ToolItems = new Collection<CommandToolItem>();
      {
        // The New button is kept only in this local variable; its state is not changed after
        // creation.
        CommandToolItem cmdToolItem = new CommandToolItem();
        cmdToolItem.DynamicButtonDescription = new ToolButtonDefinition();
        cmdToolItem.DynamicButtonDescription.Width = 50;
        cmdToolItem.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
        cmdToolItem.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
        cmdToolItem.DynamicButtonDescription.IsToggleable = false;
        cmdToolItem.DynamicButtonDescription.Header = Component.BibleView.Properties.Resources.ButtonHeaderNewBibleView;
        cmdToolItem.ToolTip = Component.BibleView.Properties.Resources.ButtonHeaderNewBibleViewToolTip;
        cmdToolItem.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_NEW_VIEW;
        cmdToolItem.DynamicButtonDescription.Image = new Image();
        cmdToolItem.DynamicButtonDescription.Image.BeginInit();
        cmdToolItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.View16);
        cmdToolItem.DynamicButtonDescription.Image.EndInit();
        cmdToolItem.DynamicButtonDescription.LargeImage = new Image();
        cmdToolItem.DynamicButtonDescription.LargeImage.BeginInit();
        cmdToolItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.View32);
        cmdToolItem.DynamicButtonDescription.LargeImage.EndInit();
        cmdToolItem.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.DocumentNewView_Click);
        newViewButtonGroup.ToolItems.Add(cmdToolItem);
      }

      // Clone is stored in a field so its enabled state can follow whether a current view exists.
      _bibleViewCloneCommandDef = new CommandToolItem();
      _bibleViewCloneCommandDef.DynamicButtonDescription = new ToolButtonDefinition();
      _bibleViewCloneCommandDef.DynamicButtonDescription.Width = 50;
      _bibleViewCloneCommandDef.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
      _bibleViewCloneCommandDef.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
      _bibleViewCloneCommandDef.DynamicButtonDescription.IsToggleable = false;
      _bibleViewCloneCommandDef.DynamicButtonDescription.Header = Component.BibleView.Properties.Resources.ButtonHeaderCloneBibleView;
      _bibleViewCloneCommandDef.ToolTip = Component.BibleView.Properties.Resources.ButtonHeaderCloneBibleViewToolTip;
      _bibleViewCloneCommandDef.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_CLONE_VIEW;
      _bibleViewCloneCommandDef.DynamicButtonDescription.Image = new Image();
      _bibleViewCloneCommandDef.DynamicButtonDescription.Image.BeginInit();
      _bibleViewCloneCommandDef.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.View_Clone16);
      _bibleViewCloneCommandDef.DynamicButtonDescription.Image.EndInit();
      _bibleViewCloneCommandDef.DynamicButtonDescription.LargeImage = new Image();
      _bibleViewCloneCommandDef.DynamicButtonDescription.LargeImage.BeginInit();
      _bibleViewCloneCommandDef.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.View_Clone32);
      _bibleViewCloneCommandDef.DynamicButtonDescription.LargeImage.EndInit();
      _bibleViewCloneCommandDef.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.DocumentCloneCurrentView_Click);
      newViewButtonGroup.ToolItems.Add(_bibleViewCloneCommandDef);

      ToolGroup viewManagementGroup = new ToolGroup();
      viewManagementGroup.Name = Component.BibleView.Properties.Resources.ViewManagementToolGroup;
      toolStrip.ToolGroups.Add(viewManagementGroup);
      viewManagementGroup.ToolItems = new Collection<CommandToolItem>();
      // Each plug-in's own activating button is hooked to ViewTypechanged_Click and added to the
      // same group as New and Clone.
      foreach (BibleViewBase info in _viewPlugins)
      {
        info.ActivatingButton.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.ViewTypechanged_Click);
        newViewButtonGroup.ToolItems.Add(info.ActivatingButton);
      }

      toolStrip.LocalConfiguration = new LocalConfigurationDefinition();
      toolStrip.LocalConfiguration.DialogTitle = Component.BibleView.Properties.Resources.BibleViewConfigurationDialogTitle;
      toolStrip.LocalConfiguration.HelpText = Component.BibleView.Properties.Resources.BibleViewConfigurationHelpText;
      toolStrip.LocalConfiguration.HelpTitle = Component.BibleView.Properties.Resources.BibleViewConfigurationHelpTitle;
      // The configuration dialog asks for 620 by 620 and applies to the current command group.
      toolStrip.LocalConfiguration.DesiredHeight = 620;
      toolStrip.LocalConfiguration.DesiredWidth = 620;
      toolStrip.LocalConfiguration.HelpImage = null;
      toolStrip.LocalConfiguration.ConfigurationFor = ConfigurationForType.CurrentCommandGroup;
      // Reading ConfigurationPages creates the configuration control and subscribes to its change
      // event.
      toolStrip.LocalConfiguration.ConfigurationPages = this.ConfigurationPages;

      // toolbar for bible text viewer or editor.
      CommandStrip viewToolStrip = new CommandStrip();
      viewToolStrip.Name = Component.BibleView.Properties.Resources.BibleViewToolsName;
      viewToolStrip.LocationDesiredSequence = 1;
      viewToolStrip.LocationDesiredRow = 0;
      _toolStrips.Add(viewToolStrip);
      viewToolStrip.ToolGroups = new Collection<ToolGroup>();

      {
        ToolGroup viewToolsGroup = new ToolGroup();
        viewToolsGroup.Name = Component.BibleView.Properties.Resources.ViewToolsGroupName;
        viewToolStrip.ToolGroups.Add(viewToolsGroup);
        viewToolStrip.ToolGroupType = ToolGroupType.Bible;

        viewToolsGroup.ToolItems = new Collection<CommandToolItem>();
        {
          _lineWrapCommandDef = new CommandToolItem();
          _lineWrapCommandDef.DynamicButtonDescription = new ToolButtonDefinition();
          _lineWrapCommandDef.DynamicButtonDescription.Width = 50;
          _lineWrapCommandDef.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
          _lineWrapCommandDef.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
          // Line wrap is the only toggleable item; its checked state mirrors
          // ViewDocument.LineWrap.
          _lineWrapCommandDef.DynamicButtonDescription.IsToggleable = true;
          _lineWrapCommandDef.DynamicButtonDescription.Header = Component.BibleView.Properties.Resources.ButtonHeaderViewLineWrap;
          _lineWrapCommandDef.ToolTip = Component.BibleView.Properties.Resources.ButtonHeadeViewLineWrapToolTip;
          _lineWrapCommandDef.DynamicButtonDescription.UniqueName = "btnViewWordWrap";
          _lineWrapCommandDef.DynamicButtonDescription.Image = new Image();
          _lineWrapCommandDef.DynamicButtonDescription.Image.BeginInit();
          _lineWrapCommandDef.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.LineWrap16);
          _lineWrapCommandDef.DynamicButtonDescription.Image.EndInit();
          _lineWrapCommandDef.DynamicButtonDescription.LargeImage = new Image();
          _lineWrapCommandDef.DynamicButtonDescription.LargeImage.BeginInit();
          _lineWrapCommandDef.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.LineWrap32);
          _lineWrapCommandDef.DynamicButtonDescription.LargeImage.EndInit();
          _lineWrapCommandDef.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.DocumentLineWrap_Click);
          viewToolsGroup.ToolItems.Add(_lineWrapCommandDef);
        }
        {
          _prevChapterCommandDef = new CommandToolItem();
          _prevChapterCommandDef.DynamicButtonDescription = new ToolButtonDefinition();
          _prevChapterCommandDef.DynamicButtonDescription.Width = 50;
          _prevChapterCommandDef.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
          _prevChapterCommandDef.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
          _prevChapterCommandDef.DynamicButtonDescription.IsToggleable = false;
          _prevChapterCommandDef.DynamicButtonDescription.Header = Component.BibleView.Properties.Resources.ButtonHeaderViewPreviousChapter;
          _prevChapterCommandDef.ToolTip = Component.BibleView.Properties.Resources.ButtonHeaderViewPreviousChapterToolTip;
          _prevChapterCommandDef.DynamicButtonDescription.UniqueName = "btnViewPreviousChapter";
          _prevChapterCommandDef.DynamicButtonDescription.Image = new Image();
          _prevChapterCommandDef.DynamicButtonDescription.Image.BeginInit();
          _prevChapterCommandDef.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.Previous16);
          _prevChapterCommandDef.DynamicButtonDescription.Image.EndInit();
          _prevChapterCommandDef.DynamicButtonDescription.LargeImage = new Image();
          _prevChapterCommandDef.DynamicButtonDescription.LargeImage.BeginInit();
          _prevChapterCommandDef.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.Previous32);
          _prevChapterCommandDef.DynamicButtonDescription.LargeImage.EndInit();
          // Previous and next do not change the view directly; their handlers send an open request
          // for the cached target.
          _prevChapterCommandDef.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.PreviousChapter_Click);
          viewToolsGroup.ToolItems.Add(_prevChapterCommandDef);
        }
        {
          _nextChapterCommandDef = new CommandToolItem();
          _nextChapterCommandDef.DynamicButtonDescription = new ToolButtonDefinition();
          _nextChapterCommandDef.DynamicButtonDescription.Width = 50;
          _nextChapterCommandDef.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
          _nextChapterCommandDef.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
          _nextChapterCommandDef.DynamicButtonDescription.IsToggleable = false;
          _nextChapterCommandDef.DynamicButtonDescription.Header = Component.BibleView.Properties.Resources.ButtonHeaderViewNextChapter;
          _nextChapterCommandDef.ToolTip = Component.BibleView.Properties.Resources.ButtonHeaderViewNextChapterToolTip;
          _nextChapterCommandDef.DynamicButtonDescription.UniqueName = "btnViewNextChapter";
          _nextChapterCommandDef.DynamicButtonDescription.Image = new Image();
          _nextChapterCommandDef.DynamicButtonDescription.Image.BeginInit();
          _nextChapterCommandDef.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.Next16);
          _nextChapterCommandDef.DynamicButtonDescription.Image.EndInit();
          _nextChapterCommandDef.DynamicButtonDescription.LargeImage = new Image();
          _nextChapterCommandDef.DynamicButtonDescription.LargeImage.BeginInit();
          _nextChapterCommandDef.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.BibleView.Properties.Resources.Next32);
          _nextChapterCommandDef.DynamicButtonDescription.LargeImage.EndInit();
          _nextChapterCommandDef.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.NextChapter_Click);
          viewToolsGroup.ToolItems.Add(_nextChapterCommandDef);
        }
      }
    }

    /// <summary>
    /// Recomputes both navigation targets from the current location and the book list of the
    /// leading translation, then enables each button only if its target exists. Both targets are
    /// cleared first. The two early returns keep them null and leave the buttons' enabled state as
    /// it was.
    /// </summary>
    private void CalculateNextAndPreviousLocationsForCurrentDocument()
    {
      _calculatedPreviousChapterToNavigate = null;
      _calculatedNextChapterToNavigate = null;

      if (_viewDocument != null && _viewDocument.CurrentVerseLocation != null)
      {
        int chapter = _viewDocument.CurrentVerseLocation.Chapter.Value;
        int book = _viewDocument.CurrentVerseLocation.Book.Value;
        BibleInfo leadingTranslation = BibleInfo.GetLeadingTranslation();
        if (leadingTranslation == null)
        {
          return;
        }

        // The current book is looked up by its book code, since the translation may lack some
        // book numbers.
        BibleBook currBook = leadingTranslation.BibleBooks.FirstOrDefault(b => b.Code.Book == book);
        if (currBook == null)
        {
          return;
        }

        // Stays in the same book while chapters remain: book 5 at chapter 3 of 34 gives 5:4.
        if (currBook.ChapterCount > chapter)
        {
          _calculatedNextChapterToNavigate = new VerseNumber(_viewDocument.CurrentVerseLocation.Book, chapter + 1, null);
        }
        else
        {
          // At the last chapter, book numbers above the current one are tried upward to the
          // highest number in the translation, skipping numbers it lacks. From book 3, with 4
          // missing and 5 present, the target is 5:1. From the highest book no target is set.
          int lastBookNo = leadingTranslation.BibleBooks.Max(b => b.Code.Book).Value;
          int nextBookNo = book;
          BibleBook nextBook = null;
          while (nextBook == null && nextBookNo < lastBookNo)
          {
            nextBookNo++;
            nextBook = leadingTranslation.BibleBooks
              .FirstOrDefault(b => b.Code.Book == nextBookNo);
          }

          if (nextBook != null)
          {
            _calculatedNextChapterToNavigate = new VerseNumber(nextBook.Code.Book, 1, null);
          }
        }

        // Above chapter 1 the previous chapter of the same book is used, for example 5:3 gives
        // 5:2.
        if (chapter > 1)
        {
          _calculatedPreviousChapterToNavigate = new VerseNumber(_viewDocument.CurrentVerseLocation.Book, chapter - 1, null);
        }
        else
        {
          // From chapter 1, lower book numbers are tried downward, stopping at the first book
          // found or after trying 1. The target is that book's last chapter: from 40:1, with book
          // 39 present and 24 chapters long, it is 39:24. From book 1 only number 0 is tried.
          int previousBookNo = book;
          BibleBook previousBook = null;
          do
          {
            previousBookNo--;
            previousBook = leadingTranslation.BibleBooks.FirstOrDefault(b => b.Code.Book == previousBookNo);
          }
          while (previousBook == null && previousBookNo > 1);

          if (previousBook != null)
          {
            _calculatedPreviousChapterToNavigate = new VerseNumber(previousBook.Code.Book, previousBook.ChapterCount, null);
          }
        }
      }

      _prevChapterCommandDef.IsEnabled = _calculatedPreviousChapterToNavigate != null;
      _nextChapterCommandDef.IsEnabled = _calculatedNextChapterToNavigate != null;
    }

    #endregion Commands creation

    #region Event handling

    /// <summary>
    /// A change to the selected Bibles redraws the current document and recalculates navigation
    /// against whatever BibleInfo.GetLeadingTranslation now returns.
    /// </summary>
    private void DataBucket_SettingsBucketChanged(object sender, SettingsBucketChangedEvantArgs e)
    {
      if (e.Key == "SelectedBibles" && _viewDocument != null)
      {
        _viewDocument.RefreshViews();
        this.CalculateNextAndPreviousLocationsForCurrentDocument();
      }
    }

    /// <summary>
    /// The new display definition is stored for saving on close and applied to the view document
    /// currently held; other documents are not updated here.
    /// </summary>
    private void configurationControl_DisplayConfigurationChanged(object sender, DisplayConfigurationChangedEventArgs e)
    {
      this.BibleViewConfiguration.BibleViewDefenition = e.Configuraiton;
      _viewDocument.DisplayConfiguration = this.BibleViewConfiguration.BibleViewDefenition;
    }

    /// <summary>
    /// Matches the clicked control against each plug-in's activating button. The matching plug-in
    /// becomes _currentViewType and the current container switches to it; every other button is
    /// unchecked.
    /// </summary>
    private void ViewTypechanged_Click(object sender, EventArgs e)
    {
      foreach (BibleViewBase info in _viewPlugins)
      {
        if (info.ActivatingButton.ContainsControl(sender))
        {
          info.ActivatingButton.IsChecked = true;
          _currentViewType = ((BibleViewBase)info).GetType();
          _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
        }
        else
        {
          info.ActivatingButton.IsChecked = false;
        }
      }
    }

    /// <summary>
    /// Occures when other moduels is asking for document opening.
    /// </summary>
    public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
    {
      // Only DocumentType.Bible requests are handled. For this type, oa.Document is expected
      // to be a VerseNumber.
      if (oa.Type == DocumentType.Bible)
      {
        // Any failure, including a Document that is not a VerseNumber, is reported through the
        // messenger instead of propagating.
        try
        {
          // Two warning cases exist: the bucket has no SelectedBibles entry, or the entry holds no
          // Bibles.
          if (SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
          {
            Collection<BibleInfo> selectedBibles =
              CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");

            if (selectedBibles != null && selectedBibles.Count > 0)
            {
              // The location is formatted for the status message before anything is shown.
              string locationToOpen = ((VerseNumber)oa.Document).ToString(false);
              MessengerInfoMessage.SendMessage(this,
                string.Format(Component.BibleView.Properties.Resources.OpenBibleLocationText, locationToOpen), MessageType.info);
              // Creates a container if the document has none and shows the panel before the text
              // is rendered into the current document.
              this.CreateOrShowHideView(true);

              if (_viewDocument != null)
              {
                // Passes the whole request so its selection arguments reach the view. Afterwards
                // the navigation targets follow the new location and the view commands are
                // enabled.
                _viewDocument.ShowBibleText(selectedBibles, oa);
                this.CalculateNextAndPreviousLocationsForCurrentDocument();
                _lineWrapCommandDef.IsEnabled = true;
                _bibleViewCloneCommandDef.IsEnabled = true;
              }
            }
            else
            {
              MessengerInfoMessage.SendMessage(this,
                Component.BibleView.Properties.Resources.NoBiblesSelectedMessageText, MessageType.warning);
            }
          }
          else
          {
            MessengerInfoMessage.SendMessage(this,
                Component.BibleView.Properties.Resources.BucketHAsNoSelectedBiblesMessageText, MessageType.warning);
          }
        }
        catch (Exception exc)
        {
          MessengerInfoMessage.SendExceptionMessage(this, exc);
        }
      }
    }

    /// <summary>
    /// Adds another container of the current view type to the same document, shows it, then
    /// refreshes the document's views. Nothing happens when there are no plug-ins.
    /// </summary>
    private void DocumentCloneCurrentView_Click(object sender, EventArgs e)
    {
      if (_viewPlugins.Count > 0)
      {
        _viewDocument.CreateViewContainer(_currentViewType);
        this.CreateOrShowHideView(true);
        _viewDocument.RefreshViews();
      }
    }

    /// <summary>
    /// Starts a separate ViewDocument with the saved display definition and line wrap. The previous
    /// document leaves the field but stays attached to its containers, so activating one of them
    /// brings it back through ActiveContentChange.
    /// </summary>
    private void DocumentNewView_Click(object sender, EventArgs e)
    {
      if (_viewPlugins.Count > 0)
      {
        _viewDocument = new ViewDocument();
        _viewDocument.DisplayConfiguration = this.BibleViewConfiguration.BibleViewDefenition;
        _viewDocument.CreateViewContainer(_currentViewType);
        _viewDocument.LineWrap = this.BibleViewConfiguration.LineWrap;
        this.CreateOrShowHideView(true);
        // Recalculates so the chapter buttons reflect the new document rather than the previous
        // one.
        this.CalculateNextAndPreviousLocationsForCurrentDocument();
      }
    }

    /// <summary>
    /// Opens the cached next chapter by sending an open request titled as translation title, comma,
    /// location. The current document's verse selection and regex text selection are passed along.
    /// Nothing happens when there is no target or no leading translation.
    /// </summary>
    private void NextChapter_Click(object sender, EventArgs e)
    {
      BibleInfo leadingTranslation = BibleInfo.GetLeadingTranslation();

      if (_calculatedNextChapterToNavigate != null && leadingTranslation != null)
      {
        string title = leadingTranslation.Title + ", " + _calculatedNextChapterToNavigate.ToString(false);
        MessengerInfoMessage.SendMessage(this,
          string.Format(Component.BibleView.Properties.Resources.OpenBibleLocationText, title), MessageType.info);

        MessengerOpenDocument.Open(this,
          new OpenBibleDocumentEventArgs(_calculatedNextChapterToNavigate, this.ModuleName,
            DocumentType.Bible,
            title,
            this.ModuleImage, null,
            _viewDocument.LocationDisplayArguments.VersesToSelect,
            _viewDocument.LocationDisplayArguments.RegExTextSelection)
            );
      }
    }

    /// <summary>
    /// Works like NextChapter_Click, using the cached previous target.
    /// </summary>
    private void PreviousChapter_Click(object sender, EventArgs e)
    {
      BibleInfo leadingTranslation = BibleInfo.GetLeadingTranslation();
      if (_calculatedPreviousChapterToNavigate != null && leadingTranslation != null)
      {
        string title = leadingTranslation.Title + ", " + _calculatedPreviousChapterToNavigate.ToString(false);
        MessengerInfoMessage.SendMessage(this,
          string.Format(Component.BibleView.Properties.Resources.OpenBibleLocationText, title), MessageType.info);

        MessengerOpenDocument.Open(this,
          new OpenBibleDocumentEventArgs(_calculatedPreviousChapterToNavigate, this.ModuleName,
            DocumentType.Bible,
            title,
            this.ModuleImage, null,
            _viewDocument.LocationDisplayArguments.VersesToSelect,
            _viewDocument.LocationDisplayArguments.RegExTextSelection)
            );
      }
    }

    /// <summary>
    /// The document's value is the source, not the button's: it is inverted, then copied to the
    /// toggle and to the saved configuration.
    /// </summary>
    private void DocumentLineWrap_Click(object sender, EventArgs e)
    {
      if (_viewDocument != null)
      {
        _viewDocument.LineWrap = !_viewDocument.LineWrap;
        if (_lineWrapCommandDef != null)
        {
          _lineWrapCommandDef.IsChecked = _viewDocument.LineWrap;
          this.BibleViewConfiguration.LineWrap = _lineWrapCommandDef.IsChecked;
        }
      }
    }

    #endregion Event handling

    #region Configuration helper methods

    /// <summary>
    /// Returns false and reports the error when the configuration cannot be serialized or written.
    /// The serializer is built for the runtime type of the configuration object.
    /// </summary>
    private bool WriteConfiguration(string filename)
    {
      // The live view type and toggle state are copied into the configuration just before
      // serializing, so the file reflects the state at close. Without any view plug-in the saved
      // view type is kept.
      if (_currentViewType != null)
      {
        this.BibleViewConfiguration.DefaultViewType = _currentViewType.ToString();
      }

      this.BibleViewConfiguration.LineWrap = _lineWrapCommandDef.IsChecked;
      try
      {
        // StreamWriter replaces any existing content of the file.
        using (TextWriter writer = new StreamWriter(filename))
        {
          System.Xml.Serialization.XmlSerializer serializer =
            new System.Xml.Serialization.XmlSerializer(this.BibleViewConfiguration.GetType());

          serializer.Serialize(writer, this.BibleViewConfiguration as Object);
          writer.Flush();
        }
      }
      catch (Exception e)
      {
        MessengerInfoMessage.SendExceptionMessage(this, Component.BibleView.Properties.Resources.FailedToSaveConfigMessageText, e);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Any exception, such as a missing file on first run or invalid XML, leaves a default
    /// ViewConfiguration in place and reports the failure, so the property is set on every path.
    /// </summary>
    private void ReadConfiguration(string filename)
    {
      try
      {
        using (FileStream fileReader = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
          System.Xml.Serialization.XmlSerializer serializer =
            new System.Xml.Serialization.XmlSerializer(typeof(ViewConfiguration));

          this.BibleViewConfiguration = (ViewConfiguration)serializer.Deserialize(fileReader);
        }
      }
      catch (Exception e)
      {
        this.BibleViewConfiguration = new ViewConfiguration();
        MessengerInfoMessage.SendExceptionMessage(this, Component.BibleView.Properties.Resources.FailedToReadConfigMessageText, e);
      }
    }
    #endregion Configuration helper methods

    #endregion private methods

    #region ISupportedCommonCommands Members

    /// <summary>
    /// Gets a Common commands, that are supported by this module.
    /// </summary>
    public Collection<SupportedCommand> CommonCommands
    {
      get
      {
        // Built anew on each read from the views of every container in the current document only.
        // A command appears once for each container that offers it; duplicates are not merged.
        _commonCommands = new Collection<SupportedCommand>();
        ISupportedCommonCommands supportedCommands;
        foreach (ViewContainer viewContainer in _viewDocument.ViewContainers)
        {
          // Views that do not implement ISupportedCommonCommands, or that return null, add
          // nothing.
          supportedCommands = viewContainer.CurrentView as ISupportedCommonCommands;
          if (supportedCommands != null && supportedCommands.CommonCommands != null)
          {
            foreach (SupportedCommand command in supportedCommands.CommonCommands)
            {
              _commonCommands.Add(command);
            }
          }
        }

        return _commonCommands;
      }
    }

    #endregion
  }
}
