/*
 * Plugs a resource-update panel into the host's dock framework and keeps its settings in an XML
 * file under the application root. Initialized clears leftover downloads and loads the
 * configuration, falling back to a fresh one with a default provider location when loading fails.
 * The button built lazily in PanelShowingButtons creates the panel on the first click and then
 * toggles it by its checked state, raising DockPanelShowHide. On Closing, once a panel exists, its
 * configuration is saved, and an external updater is started on the download folder when the panel
 * reports a run update and zip packages are present.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Component.ResourceUpdates.DockPanels;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Common.XML;
using Component.ResourceUpdates.Data;
using Component.ResourceUpdates.Properties;
using System.IO;
using Bible.Common;

namespace Component.ResourceUpdates
{
    /// <summary>
    /// Moduł wyświetlający panel do wyszukiwania i pobierania aktualizacji.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
    {

        /// <summary>
        /// Folder under the application root for downloaded packages; it is deleted at start-up and
        /// scanned for zip files on closing.
        /// </summary>
        internal const string DOWNLOAD_FOLDER = "Upgrades";
        internal const string UPDATE_FILE = "Update.xml";
        /// <summary>
        /// File name of the serialized UpdatesConfiguration, joined with the application root in
        /// Initialized.
        /// </summary>
        internal const string LOCAL_CONFIG_FILE = "Component.ResourceUpdates.xml";
        /// <summary>
        /// Executable started on closing; it gets the download folder path as one quoted argument.
        /// </summary>
        private const string UPDATEMANAGER_NAME = "Bible.UpdateManager.exe";

        /// <summary>
        /// Used both as the button's UniqueName and as the dock panel name, which ties the button
        /// to the panel it shows.
        /// </summary>
        private const string RES_UPDATE_PANEL_NAME = "resUpdatePanelName";

        #region zmienne prywatne

        /// <summary>
        /// Full path set in Initialized; reading and saving the configuration both depend on
        /// Initialized having run first.
        /// </summary>
        private string LocalConfigurationLocation { get; set; }
        /// <summary>
        /// Configuration kept between load and save; the panel receives it when created and
        /// supplies its own copy when saving.
        /// </summary>
        private UpdatesConfiguration ResourceUpdateConfiguration { get; set; }
        
        /// <summary>
        /// Created lazily on first show; Closing and SaveUpdateModuleConfiguration do panel work
        /// only once it exists.
        /// </summary>
        private ResourceUpdatesControlWPF _resourceUpdatesPanel;
        private Collection<CommandToolItem> _panelsShowingButtons;


        #endregion

        #region metody Load, UnLoad

        /// <summary>
        /// Metoda wywoływana po zainicjowaniu modułu
        /// </summary>
        public void Initialized()
        {
            LocalConfigurationLocation = Path.Combine(CommonFunctions.GetApplicationRootFolder(), LOCAL_CONFIG_FILE);
            
            // usuwamy folder z resztkami poprzednich pobrań
            try
            {
                // Deletes the folder recursively; any error is swallowed so that the configuration
                // is still read afterwards.
                string downloadsPath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), DOWNLOAD_FOLDER);
                if (Directory.Exists(downloadsPath))
                {
                    Directory.Delete(downloadsPath, true);
                }
            }
            catch {}

            this.ReadUpdateModuleConfiguration();
        }

        /// <summary>
        /// Metoda wywoływana w momencie zawkniencia aplikacji
        /// </summary>
        public void Closing()
        {
            // The panel exists only after the view was first shown, so without it nothing is saved
            // and no updater is started.
            if (_resourceUpdatesPanel != null)
            {
                // Saves before the updater check, so settings are written even when no update
                // runs.
                this.SaveUpdateModuleConfiguration();

                // obsługa aktualizacji
                if (_resourceUpdatesPanel.HasRunUpdate)
                {
                    // odpalamy UpdateManager'a , mówiąc mu gdzie są pobrane aktualizacje
                    string downloadPath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), DOWNLOAD_FOLDER);

                    // The updater is started only when at least one zip file is present; with zero
                    // zip files nothing is launched.
                    if (Directory.GetFiles(downloadPath, "*.zip").Length > 0)
                    {
                        // Quoting the folder path keeps a path with spaces as one argument; the
                        // working directory is the application root.
                        System.Diagnostics.Process process = new System.Diagnostics.Process()
                       {
                           StartInfo =
                           {
                               FileName = Path.Combine(CommonFunctions.GetApplicationRootFolder(), UPDATEMANAGER_NAME),
                               Arguments = string.Format("\"{0}\"", downloadPath),
                               WorkingDirectory = CommonFunctions.GetApplicationRootFolder()
                           }
                       };
                        // Start does not wait for the updater, which runs alongside the closing
                        // application.
                        process.Start();
                    }
                }
            }
        }     

        #endregion

        #region metoda WasLoaded

        /// <summary>
        /// Ignores initData; set-up of this module happens in Initialized.
        /// </summary>
        public void Initialize(PluginInitData initData)
        {
        }

        public void ReadUpdateModuleConfiguration()
        {
            try
            {
                // Reads the XML file at LocalConfigurationLocation; any exception from reading
                // falls through to the catch below.
                this.ResourceUpdateConfiguration = Serialization.XmlDeserialize<UpdatesConfiguration>(this.LocalConfigurationLocation);
                if (this.ResourceUpdateConfiguration != null && this.ResourceUpdateConfiguration.InstalledUpdates != null)
                {
                    // wybiera wszystkie pobrania z ostatniego miesiąca
                    DateTime thresholdDate = DateTime.Now.AddMonths(-1);
                    var newUpdates = this.ResourceUpdateConfiguration.InstalledUpdates.Where(u => u.UpdatedDate > thresholdDate );
                }
            }
            catch 
            {
                // On any read failure, a fresh configuration with an empty InstalledUpdates
                // collection and a fixed default provider location replaces what was loaded.
                this.ResourceUpdateConfiguration = new UpdatesConfiguration();
                this.ResourceUpdateConfiguration.UpdateProviderLocation = "http://updates.example/updates";
            }
        }


        /// <summary>
        /// Prefers the panel's current configuration over the loaded one before writing; if the
        /// result is null, nothing is written.
        /// </summary>
        public void SaveUpdateModuleConfiguration()
        {
            if (_resourceUpdatesPanel != null)
            {
                this.ResourceUpdateConfiguration = _resourceUpdatesPanel.GetPanelConfiguraiton();
            }

            if (this.ResourceUpdateConfiguration != null)
            {
                Serialization.XmlSerialize(this.ResourceUpdateConfiguration, this.LocalConfigurationLocation);
            }
        }
        #endregion

        #region IPluginModule

        /// <summary>
        /// Zdarzenie obsługujące żądanie wyświetlania panelu
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        /// <summary>
        /// Nazwa moduły
        /// </summary>
        public string ModuleName { get { return Resources.ModuleName; } }

        /// <summary>
        /// Wersja modułu
        /// </summary>
        public string ModuleVersion { get { return this.GetType().Assembly.GetName().Version.ToString(); } }

        /// <summary>
        /// Autor modułu
        /// </summary>
        public string Author { get { return Resources.ModuleAuthor; } }

        /// <summary>
        /// Opis modułu
        /// </summary>
        public string Description { get { return Resources.ModuleDescription; } }

        /// <summary>
        /// Logo modułu 
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Resources.ResourceUpdates16); } }

        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Resources.ResourceUpdates32); } }

        /// <summary>
        /// Zwraca czas załadowania modułu
        /// </summary>
        public int LoadSequence { get { return 2500; } }

        /// <summary>
        /// Built once and cached: the first get creates a single toggleable button wired to
        /// ButtonShowHideViewPanel_Click, and later gets return the same collection.
        /// </summary>
        public override System.Collections.ObjectModel.Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new System.Collections.ObjectModel.Collection<CommandToolItem>();

                    CommandToolItem resUpdateButton = new CommandToolItem();
                    resUpdateButton.DynamicButtonDescription = new ToolButtonDefinition();
                    resUpdateButton.DynamicButtonDescription.Width = 60;
                    resUpdateButton.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
                    resUpdateButton.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    // Being toggleable gives the button an IsChecked state, which the click
                    // handler uses to decide between showing and hiding.
                    resUpdateButton.DynamicButtonDescription.IsToggleable = true;
                    resUpdateButton.DynamicButtonDescription.Header = Resources.ButtonHeader;
                    resUpdateButton.ToolTip = Resources.ButtonToolTip;
                    resUpdateButton.DynamicButtonDescription.UniqueName = RES_UPDATE_PANEL_NAME;

                    resUpdateButton.DynamicButtonDescription.Image = new Image();
                    // Source is set between BeginInit and EndInit so the Image applies it as one
                    // initialization.
                    resUpdateButton.DynamicButtonDescription.Image.BeginInit();
                    resUpdateButton.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.ResourceUpdates16);
                    resUpdateButton.DynamicButtonDescription.Image.EndInit();

                    resUpdateButton.DynamicButtonDescription.LargeImage = new Image();
                    resUpdateButton.DynamicButtonDescription.LargeImage.BeginInit();
                    resUpdateButton.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.ResourceUpdates32);
                    resUpdateButton.DynamicButtonDescription.LargeImage.EndInit();


                    // Every click goes through ButtonShowHideViewPanel_Click, which creates or
                    // toggles the panel.
                    resUpdateButton.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;

                    _panelsShowingButtons.Add(resUpdateButton);
                }

                return _panelsShowingButtons;
             }
        }

        /// <summary>
        /// Żądanie wyświetlenia paneli
        /// </summary>
        public override void RequestShowPanels()
        {
        }

        /// <summary>
        /// Metoda wywoływana w momencie, gdy Framework nie ma możliwości zarejestrowania kontrolki i zaszeregowania jej
        /// do właściwej kategorii.
        /// </summary>
        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
           // Mirrors framework-driven visibility changes on the only button in the collection,
           // which sits at index 0.
           _panelsShowingButtons[0].IsChecked = isVisible;

        }
        #endregion

        #region metody publiczne

        /// <summary>
        /// Metoda wymusza stworzenie widoku i/lub wyświetlenie lub ukrycie go
        /// </summary>
        /// <param name="makeVisible"></param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // The first call builds the panel with NaN width and height, which lets WPF size it
            // automatically, and hands it the loaded configuration.
            if (_resourceUpdatesPanel == null)
            {
                _resourceUpdatesPanel = new ResourceUpdatesControlWPF();
                _resourceUpdatesPanel.Height = Double.NaN;
                _resourceUpdatesPanel.Width = Double.NaN;

                // With a null configuration the panel is created without SetPanelConfiguration
                // being called.
                if (this.ResourceUpdateConfiguration != null)
                {
                    _resourceUpdatesPanel.SetPanelConfiguration(this.ResourceUpdateConfiguration);
                }
            }

            // With no subscriber the panel is still created but never shown.
            if (this.DockPanelShowHide != null)
            {
                System.Drawing.Bitmap icon = Resources.ResourceUpdates16;
                Image panelIcon = new Image();
                panelIcon.BeginInit();
                panelIcon.Source = CommonFunctions.GetImage(icon);
                panelIcon.Stretch = System.Windows.Media.Stretch.None;
                panelIcon.EndInit();

                // Passes the same panel instance every time, with makeVisible deciding show or
                // hide, center docking only, and RES_UPDATE_PANEL_NAME as the panel name.
                this.DockPanelShowHide(this, new PanelCreationEventArgs(
                           _resourceUpdatesPanel,
                           makeVisible,
                           Resources.TabNameResourceUpdates,
                           panelIcon, // icon
                           AllowDockType.Center,
                           RES_UPDATE_PANEL_NAME));
            }
        }

        #endregion

        #region zdarzenia

        /// <summary>
        /// Zdarzenie odpowiadające za tworzyenie widoku w momencie wywołania delegata z menu "Widok"
        /// </summary>
        void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // The first click always shows the panel, regardless of the button's checked state.
            if (_resourceUpdatesPanel == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                // szukamy przycisku, z jakiego wywołano zdarzenie
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));

                // Later clicks look up the button that owns the sender and pass its IsChecked, so
                // checked shows the panel and unchecked hides it.
                CreateOrShowHideView(button.IsChecked);
            }
        }

        #endregion

    }
}
