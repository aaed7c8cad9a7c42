namespace Component.ResourceUpdates.DockPanels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using System.Xml.XPath;
    using Bible.Common.Actions;
    using Bible.Common.Resource;
    using Bible.Common;
    using Component.ResourceUpdates.Data;
    using Component.ResourceUpdates.Controls;
    using System.Reflection;

    /// <summary>
    /// Interaction logic for ResourceUpdatesControlWPF.xaml
    /// </summary>
    public partial class ResourceUpdatesControlWPF : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Resource handlers found in the system, keyed by their full type name
        /// </summary>
        private Dictionary<string, IResourceHandler> _resourceHandlers;

        /// <summary>
        /// Stores the name of the current module
        /// </summary>
        public string ModuleName
        {
            get
            {
                return Properties.Resources.ModuleName;
            }
        }

        /// <summary>
        /// Stores the location when the resource updates are downloaded
        /// </summary>
        private String DownloadFolderLocation { get; set; }

        /// <summary>
        /// File location containing the resource definition
        /// </summary>
        private string UpdatesDefFileLocation { get; set; }

        /// <summary>
        /// Installed resources for this application
        /// </summary>
        private ObservableCollection<ResourceDescriptor> CurrentResources { get; set; }

        private UpdatesConfiguration ResourceUpdateConfiguration { get; set; }

        /// <summary>
        /// Stores the items available for donwload to update resources
        /// </summary>
        public ObservableCollection<UpdateItem> UpdateItems { get; set; }

        /// <summary>
        /// Location of the update server
        /// </summary>
        public string UpdateServerLocation
        {
            get
            {
                return this.ResourceUpdateConfiguration.UpdateProviderLocation;
            }
            set
            {
                this.ResourceUpdateConfiguration.UpdateProviderLocation = value;
            }
        }

        /// <summary>
        /// Stores number of resources currently being downloaded
        /// </summary>
        int numberOfResourceDownloads = 0;

        /// <summary>
        /// Set when one of the current downloads fails, so the last one to complete reports the failure
        /// </summary>
        bool resourceUpdateFailed = false;

        /// <summary>
        /// Stores all download mangers used to update a resource at a time
        /// </summary>
        private Collection<DownloadManager> donwloadManagers = new Collection<DownloadManager>();

        /// <summary>
        /// Store flag if an update has been applied
        /// </summary>
        public bool HasRunUpdate { get; set; }

        /// <summary>
        /// Default constructor for this user control
        /// </summary>
        public ResourceUpdatesControlWPF()
        {
            this.InitializeComponent();

            // Link with the styles
            UpdateList.GroupStyle.Add((System.Windows.Controls.GroupStyle)this.Resources["ListGridStyle"]);
            this.UpdateItems = new ObservableCollection<UpdateItem>();
            UpdateList.ItemsSource = this.UpdateItems;

            // Configure the grouping
            GetUpdateGroups(UpdateList, "GroupName");

            // Link with the styles
            CurrentRsourceList.GroupStyle.Add((System.Windows.Controls.GroupStyle)this.Resources["ListGridStyle"]);
            this.CurrentResources = new ObservableCollection<ResourceDescriptor>();
            CurrentRsourceList.ItemsSource = this.CurrentResources;

            // Configure the grouping
            GetUpdateGroups(CurrentRsourceList, "TypeName");

            this.DownloadFolderLocation = Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Upgrades");
            this.UpdatesDefFileLocation = Path.Combine(this.DownloadFolderLocation, "Update.xml");
        }

        /// <summary>
        /// Check for new updates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnRefreshUpdates_Click(object sender, RoutedEventArgs e)
        {
            // Get a list of system plugins
            GetSystemResourceHandlers();
            try
            {
                // Clear the current items
                this.UpdateItems.Clear();

                Thread downloadThread = new Thread(this.ReadUpdateConfiguration);
                downloadThread.Start();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this.ModuleName, ex);
                MessageBox.Show(this.FindWindow(), ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Download and apply the selected updates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnApplyUpdates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ApplyResourceUpdates();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.FindWindow(), Properties.Resources.MessageUpdatesAppliedError, "", MessageBoxButton.OK, MessageBoxImage.Error);
                MessengerInfoMessage.SendExceptionMessage(this.ModuleName, ex);
            }
            finally
            {
                this._btnRefreshUpdates.IsEnabled = true;
                this._btnApplyUpdates.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enable navigation to nav paths
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServerMessageBox_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Configure the installed resources
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControlExistingResources_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource as TabControl != null)
            {
                int selIndex = (e.OriginalSource as TabControl).SelectedIndex;
                switch (selIndex)
                {
                    case 0:
                        // Installed resources                        
                        this.CurrentResources.Clear();

                        // Find all the potential resource handlers in the system
                        this.GetSystemResourceHandlers();

                        foreach (var resourceHandler in this._resourceHandlers)
                        {
                            // Find system resources supported by this handler
                            Collection<IStudyResource> resources = resourceHandler.Value.FindAvailableResources();
                            if (resources != null)
                            {
                                var sortedResources = resources.OrderBy(r => r.Language).ThenBy(r => r.Title);
                                foreach (var resource in sortedResources)
                                {
                                    ResourceDescriptor descriptor = new ResourceDescriptor(resource);
                                    descriptor.LanguageName = GetReadableLanguageName(descriptor.Language);
                                    descriptor.ResourceHandler = resourceHandler.Value;
                                    this.CurrentResources.Add(descriptor);
                                }
                            }
                        }

                        break;
                }
            }
        }

        private void RemoveResource_Click(object sender, RoutedEventArgs e)
        {
            var btnRmoveRes = e.OriginalSource as Button;
            if (btnRmoveRes != null && btnRmoveRes.Tag != null)
            {
                ResourceDescriptor resDescriptor = btnRmoveRes.Tag as ResourceDescriptor;
                if (resDescriptor != null)
                {
                    resDescriptor.ResourceHandler.RemoveResource(resDescriptor.SourcePath);

                    // Update the source list to set it informations accordingly
                    if (this.UpdateItems != null)
                    {
                        var updateItem = this.UpdateItems.FirstOrDefault(u => !string.IsNullOrEmpty(u.PackageContent) && u.PackageContent.IndexOf(Path.GetFileName(resDescriptor.SourcePath), 0, StringComparison.OrdinalIgnoreCase) != -1);
                        if (updateItem != null)
                        {
                            updateItem.ItemUpdateStatus = UpdateStatus.CanBeUpdated;
                            updateItem.DonwloadProgress = 0;
                            updateItem.AlreadyUpdated = false;
                            updateItem.ShouldUpdate = false;
                            updateItem.OldVersion = null;
                        }
                    }

                    this.CurrentResources.Remove(resDescriptor);
                }
            }
        }

        /// <summary>
        /// Loop all items to download and apply updates
        /// </summary>
        private void ApplyResourceUpdates()
        {
            this._btnRefreshUpdates.IsEnabled = false;
            this._btnApplyUpdates.IsEnabled = false;
            
             // Intialize progress bar
            this.progressBar.IsIndeterminate = false;
            this.progressBar.Value = 0;
            this.progressBar.Maximum = this.UpdateItems.Count(i => i.ShouldUpdate) * 100;

            // Loop all updates to perform
            foreach (UpdateItem updateItem in this.UpdateItems)
            {
                try
                {
                    if (updateItem.ShouldUpdate && !updateItem.AlreadyUpdated)
                    {
                        // Should conduct a pdate
                        DownloadManager dm = new DownloadManager();
                        dm.DownloadFor = updateItem;
                        dm.DownloadFileCompleted += ResourceDownloadCompleted;
                        dm.DownloadProgressChanged += ResourceDownloadProgressChanged;
                        dm.DownloadFileAsync(new Uri(updateItem.SourceLocation), updateItem.DestinationLocation);

                        this.numberOfResourceDownloads++;
                    }
                }
                catch
                {
                    // Ignore the error, as we are attempting these one at a time
                }
            }
        }

        /// <summary>
        /// Called while the resource is downloading progress changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResourceDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (sender is DownloadManager)
            {
                UpdateItem resource = (sender as DownloadManager).DownloadFor as UpdateItem;
                if (resource != null)
                {
                    // Update use porgress
                    resource.DonwloadProgress = e.ProgressPercentage;
                    this.progressBar.Value = this.UpdateItems.Sum(i => i.DonwloadProgress);
                }
            }
        }

        /// <summary>
        /// Called when resource is downloaded completely
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResourceDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                this._btnRefreshUpdates.IsEnabled = true;
                this._btnApplyUpdates.IsEnabled = true;

                // Update the overall progress bar for all items being downloaded                
                this.progressBar.Value = this.UpdateItems.Sum(i => i.DonwloadProgress);

                DownloadManager downloadManager = sender as DownloadManager;
                if (downloadManager != null)
                {
                    UpdateItem updateItem = downloadManager.DownloadFor as UpdateItem;
                    if (updateItem != null)
                    {
                        // A failed or cancelled download is neither installed nor marked as updated,
                        // and what it left is removed so that it is not applied later either
                        if (e.Error != null || e.Cancelled)
                        {
                            File.Delete(updateItem.DestinationLocation);
                            throw e.Error ?? new OperationCanceledException();
                        }

                        if (updateItem.InstallationHandler != null)
                        {
                            // Apply update now
                            updateItem.InstallationHandler.ApplyNewResource(updateItem.DestinationLocation);

                            // Remove the download file
                            File.Delete(updateItem.DestinationLocation);

                        }
                        else
                        {
                            // Not a resource update, so apply it differently
                            switch (updateItem.Action)
                            {
                                case "run":
                                    // There might need to be a process to manage the first time we run this after a download has completed. Such as to apply an installer!
                                    // Without any handler, we are to apply this update
                                    string fldrCandidate = Path.Combine(this.DownloadFolderLocation, Path.GetFileNameWithoutExtension(updateItem.DestinationLocation));
                                    var runFileNames = ZipCompression.ExtractZipFile(updateItem.DestinationLocation, null, fldrCandidate);
                                    var candidates = runFileNames.Where(f => ".EXE".Equals(Path.GetExtension(f), StringComparison.OrdinalIgnoreCase));
                                    try
                                    {
                                        // Execute all classified candidates
                                        foreach (var candidate in candidates)
                                        {
                                            var process = new Process();
                                            process.StartInfo.FileName = candidate;
                                            process.StartInfo.WorkingDirectory = CommonFunctions.GetApplicationRootFolder();
                                            process.Start();
                                            process.WaitForExit(5000);
                                        }

                                        // Wait until the other process is completed
                                        Thread.Sleep(1000);
                                        
                                    }
                                    catch (Exception ex)
                                    {
                                        MessengerInfoMessage.SendExceptionMessage(this.ModuleName, "Failed to run immediate execute command", ex);
                                    }
                                    finally
                                    {
                                        File.Delete(updateItem.DestinationLocation);
                                        try
                                        {
                                            Directory.Delete(fldrCandidate, true);
                                        }
                                        catch (IOException)
                                        {
                                            // An executable still running keeps its folder
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            // An executable still running keeps its folder
                                        }
                                    }
                                    break;

                                default:
                                    this.HasRunUpdate = true;
                                    break;
                            }
                        }

                        // Prevent downloading this update next time
                        updateItem.AlreadyUpdated = true;
                        updateItem.ItemUpdateStatus = UpdateStatus.AlreadyUpdated;
                        updateItem.UpdatedDate = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                this.resourceUpdateFailed = true;
                MessengerInfoMessage.SendExceptionMessage(this.ModuleName, ex);
            }
            finally
            {
                this.numberOfResourceDownloads--;

                // One of the download completed. If it is the last one, we assume they have all completed
                if (numberOfResourceDownloads == 0)
                {
                    this.HasRunUpdate = true;
                    this.progressBar.IsIndeterminate = false;
                    if (this.resourceUpdateFailed)
                        MessageBox.Show(this.FindWindow(), Properties.Resources.MessageUpdatesAppliedError, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                        MessageBox.Show(this.FindWindow(), Properties.Resources.MessageUpdatesAppliedSuccessfully, "", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.resourceUpdateFailed = false;
                    this.GetPanelConfiguraiton();
                }
            }
        }

        /// <summary>
        /// Thread function to download the update configuration definition
        /// </summary>
        private void ReadUpdateConfiguration()
        {
            try
            {
                // Update the connection status
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate()
                {
                    this._btnRefreshUpdates.IsEnabled = false;
                    this._btnApplyUpdates.IsEnabled = false;
                    this.progressBar.IsIndeterminate = true;

                    this.progressBar.Value = 0;
                    this.progressBar.Maximum = 100;
                    this.UpdateItems.Clear();
                    
                    // Create the upgrade folder if it does't exist
                    Directory.CreateDirectory(this.DownloadFolderLocation);
                });

                System.Net.WebClient wc = new System.Net.WebClient();
                wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(UpdateDefDownloadCompleted);
                wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(UpdateDefDownloadProgressChanged);

                // Delay a little to allow the UI to complete and display the progress bar, on microsecond process may cause it not to display!
                for (int i = 0; i < 5; i++)
                {
                    Thread.Sleep(100);
                }
                wc.DownloadFileAsync(new Uri(this.ResourceUpdateConfiguration.UpdateProviderLocation + "/Update.xml"), this.UpdatesDefFileLocation);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate()
                {
                    this._btnRefreshUpdates.IsEnabled = true;
                    this._btnApplyUpdates.IsEnabled = true;
                    this.progressBar.IsIndeterminate = false;

                    MessengerInfoMessage.SendExceptionMessage(this.ModuleName, ex);
                });
            }
        }

        /// <summary>
        /// Update the download progress 
        /// </summary>
        void UpdateDefDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate()
            {
                this.progressBar.Value = e.ProgressPercentage;
            });
        }

        /// <summary>
        /// Update Download Complete
        /// </summary>
        void UpdateDefDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate()
            {
                try
                {
                    // Update the connection status
                    this.progressBar.IsIndeterminate = false;

                    // Re-enable buttons in case we want to check for themselves
                    this._btnRefreshUpdates.IsEnabled = true;
                    this._btnApplyUpdates.IsEnabled = true;

                    // Something may have been downloaded, update the user interface
                    this.RunUpdateCheck();
                }
                catch (Exception ex)
                {
                    MessengerInfoMessage.SendExceptionMessage(this, ex);
                }
            });
        }

        /// <summary>
        /// Find all system resource handler
        /// </summary>
        private void GetSystemResourceHandlers()
        {
            if (this._resourceHandlers == null)
            {
                // Find all resource handlers in the system
                this._resourceHandlers = new Dictionary<string, IResourceHandler>();

                // Get all resource handlers used in this application
                var systemHandlers = this.GetAllTypesThatImplementInterface<IResourceHandler>();

                // Find all resource handler in this application
                foreach (Type handler in systemHandlers)
                {
                    this._resourceHandlers.Add(handler.FullName, (IResourceHandler)Activator.CreateInstance(handler));
                }
            }
        }

        private void CheckAndChangeUpdateServerUrl(XElement updateDocument)
        {
            // Get the next message to display
            this.ServerMessageBox.Visibility = Visibility.Collapsed;

            // A quick little look up
            XElement serverInfo = updateDocument.XPathSelectElement("//Updates/UpdateServer");
            if (serverInfo != null)
            {
                string newLocation = this.GetAttributeValue(serverInfo, "newLocation");
                if (!string.IsNullOrEmpty(newLocation))
                {
                    this.UpdateServerLocation = newLocation;
                }
            }
        }

        private void DisplayMessageForTheUser(XElement updateDocument)
        {
            // Get the next message to display
            this.ServerMessageBox.Visibility = Visibility.Collapsed;

            // A quick little look up
            XElement message = updateDocument.XPathSelectElement(string.Format("//Updates/UpdateMessage/Message[@lang='{0}']", Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName));

            // Do we have a language match
            if (message == null)
            {
                // Try and find the second attempt
                message = updateDocument.XPathSelectElement("//Updates/UpdateMessage/Message[@lang='en']");
            }

            if (message != null)
            {
                // Make sure we have a message that is not blank
                string value = message.Value;
                if (!string.IsNullOrEmpty(value))
                {
                    string msgType = this.GetAttributeValue(message, "type");
                    this.ServerMessageBox.Visibility = Visibility.Visible;

                    // Check if it is RTF
                    if (msgType != null && msgType.Equals("rtf", StringComparison.OrdinalIgnoreCase))
                    {
                        // Load an RTF document
                        this.ServerMessageBox.SetRtf(value);
                    }
                    else
                    {
                        // Determine the possible paragraphs
                        var pTags = message.Elements("p");
                        if (pTags == null || pTags.Count() == 0)
                        {
                            // set it as plain text
                            this.ServerMessageBox.SetText(value);
                        }
                        else
                        {
                            // set aragraphed XML
                            FlowDocument doc = new FlowDocument();
                            this.ServerMessageBox.Document = doc;

                            // Add the paragraphs
                            foreach (var paragraph in pTags)
                            {
                                // Add paragraphed content
                                Paragraph p = new Paragraph();
                                p.Padding = new Thickness(0, 0, 0, 5);
                                p.Margin = new Thickness(0, 0, 0, 0);
                                p.Inlines.Add(new Run(paragraph.Value));
                                doc.Blocks.Add(p);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Run update and apply it to the user interface
        /// </summary>
        private void RunUpdateCheck()
        {
            // Clear the downloaded files
            this.UpdateItems.Clear();

            XElement updateConfiguration;
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(this.UpdatesDefFileLocation, readerSettings))
            {
                updateConfiguration = XElement.Load(reader);
            }

            this.CheckAndChangeUpdateServerUrl(updateConfiguration);
            this.DisplayMessageForTheUser(updateConfiguration);

            // Find a node with the specific update item
            XElement updatesNode = updateConfiguration.Element("Updates");
            if (updatesNode != null)
            {
                // Check for software updates first
                this.CheckSoftwareUpdates(updatesNode);

                // Check for resource updates next
                this.CheckForResourceUpdates(updatesNode);
            }
        }

        /// <summary>
        /// Check if any resource updates are available, mark them for upgrade
        /// </summary>
        /// <param name="updatesNode">Updates node</param>
        private void CheckForResourceUpdates(XElement updatesNode)
        {
            XElement resourcesNode = updatesNode.Element("Resources");
            if (resourcesNode != null)
            {
                IEnumerable<XElement> resourceUpdates = resourcesNode.Elements("Resource");
                foreach (XElement resourceNode in resourceUpdates)
                {
                    // Make sure we have an installation handler for this resourcej
                    UpdateItem updateItem = this.CreateUpdateItem(resourceNode);

                    if (updateItem != null)
                    {
                        updateItem.ItemImage = "../Resources/Package16.png";
                        this.UpdateItems.Add(updateItem);
                    }
                }
            }
        }

        /// <summary>
        /// Check for software updates, can mark this updater to update itself
        /// </summary>
        /// <param name="updatesNode">Updates node</param>
        private void CheckSoftwareUpdates(XElement updatesNode)
        {
            XElement resourcesNode = updatesNode.Element("Software");
            if (resourcesNode != null)
            {
                IEnumerable<XElement> resourceUpdates = resourcesNode.Elements("Module");
                foreach (XElement resourceNode in resourceUpdates)
                {
                    // Make sure we have an installation handler for this resourcej
                    UpdateItem updateItem = this.CreateUpdateItem(resourceNode);

                    if (updateItem != null)
                    {
                        updateItem.ItemImage = "../Resources/Module16.png";
                        this.UpdateItems.Add(updateItem);
                    }
                }
            }
        }

        /// <summary>
        /// Create a new resource update item from an xml structure
        /// </summary>
        /// <param name="updateNode">Update node defnition</param>
        /// <returns>An argument item</returns>
        private UpdateItem CreateUpdateItem(XElement updateNode)
        {
            // This type is either used for no update (Module), or a resource Id (Collection), or Handler Type Name
            UpdateItem updateItem = null;
            if (updateNode != null)
            {
                updateItem = new UpdateItem()
                {
                    GroupName = this.GetAttributeValue(updateNode, "type"),
                    Description = this.GetAttributeValue(updateNode, "name"),
                    Language = this.GetAttributeValue(updateNode, "language"),
                    Version = Version.Parse(this.GetAttributeValue(updateNode, "version")),
                    FileName = this.GetAttributeValue(updateNode, "file"),
                    PackageContent = this.GetAttributeValue(updateNode, "packageContent"),
                    Action = this.GetAttributeValue(updateNode, "action")
                };

                updateItem.LanguageName = this.GetReadableLanguageName(updateItem.Language);
                updateItem.Description = this.GetResourceNameTranslation(updateNode, updateItem.Description);
                updateItem.GroupName = this.GetGroupNameTranslation(updateNode, updateItem.GroupName);

                updateItem.DestinationLocation = Path.Combine(this.DownloadFolderLocation, updateItem.FileName);
                updateItem.SourceLocation = string.Format("{0}/{1}", this.UpdateServerLocation, updateItem.FileName);

                // Check if we have a resource handler for this item
                string handlerTypeName = this.GetAttributeValue(updateNode, "resourceHandler");

                // Is there a installer we want to use for this update
                if (!string.IsNullOrEmpty(handlerTypeName))
                {
                    if (this._resourceHandlers.ContainsKey(handlerTypeName) && updateItem.Version != null)
                    {
                        // We cannot just download the update, we must then install it. Ergo, set the Installation Handler
                        updateItem.InstallationHandler = this._resourceHandlers[handlerTypeName];

                        // Find the version of the update we have, if any, on this system. mark up accordingly
                        var currResources = updateItem.InstallationHandler.FindAvailableResources();
                        var curResource = currResources.FirstOrDefault(r => Path.GetFileName(r.SourcePath).Equals(updateItem.PackageContent, StringComparison.OrdinalIgnoreCase));
                        if (curResource != null && curResource.Version != null)
                        {
                            // Set the demarcations for ths version
                            updateItem.OldVersion = curResource.Version;
                            if (curResource.Version >= updateItem.Version)
                            {
                                // There is no update required for this resource pack
                                updateItem.ItemUpdateStatus = UpdateStatus.NoUpdateRequired;
                                updateItem.OldVersion = curResource.Version;
                            }
                        }
                    }
                }
                else
                {
                    // Scan whether we can also use a target exe
                    if (!string.IsNullOrEmpty(updateItem.PackageContent))
                    {
                        switch (updateItem.Action)
                        {
                            case "unpack":
                                // Don't update what we have already installed and what is up to date
                                Assembly asm = this.FindAssembly(updateItem.PackageContent);
                                Version sysVersion = asm != null ? asm.GetName().Version : null;

                                updateItem.OldVersion = sysVersion;
                                if (sysVersion >= updateItem.Version)
                                {
                                    // There is no update required for this resource pack
                                    updateItem.ItemUpdateStatus = UpdateStatus.NoUpdateRequired;
                                    updateItem.OldVersion = sysVersion;
                                }
                                break;

                            case "install":
                                // Don't update what we have already installed and what is up to date

                                break;
                        }
                    }
                }

                // Determine if we are already updated in the past
                if (updateItem.ItemUpdateStatus == UpdateStatus.NoUpdateRequired)
                {
                    // Check if we have already applied this update
                    var appliedInstalledUpdate = this.ResourceUpdateConfiguration.InstalledUpdates.FirstOrDefault(u => u.Name.Equals(updateItem.PackageContent, StringComparison.OrdinalIgnoreCase) && u.UpdatedVersion == updateItem.Version);
                    if (appliedInstalledUpdate != null)
                    {
                        updateItem.ItemUpdateStatus = UpdateStatus.AlreadyUpdated;
                        updateItem.UpdatedDate = appliedInstalledUpdate.UpdatedDate;
                    }
                }
            }

            return updateItem;
        }

        /// <summary>
        /// Make a readable language name
        /// </summary>
        /// <param name="langCode">Language code</param>
        /// <returns>Formatted language string</returns>
        private string GetReadableLanguageName(string langCode)
        {
            if (!string.IsNullOrEmpty(langCode))
            {
                try
                {
                    // Get culture and change name
                    CultureInfo ci = new CultureInfo(langCode);
                    langCode = string.Format("{0} ({1})", ci.NativeName, langCode);
                }
                catch
                {
                    // Leave the language name as it was
                }
            }

            return langCode;
        }

        /// <summary>
        /// Obtains the localized string in the update configuration file for the group name
        /// </summary>
        /// <param name="updateNode">Update node document</param>
        /// <param name="typeName">Type name as specified in the updater document</param>
        /// <returns>Localized name</returns>
        private string GetGroupNameTranslation(XElement updateNode, string typeName)
        {
            XElement groupTypeElement = updateNode.XPathSelectElement(string.Format("//TypeTranslator/{0}/Name[@lang='{1}']", typeName, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName));
            if (groupTypeElement != null)
            {
                return groupTypeElement.Value;
            }

            // didn't find a translations
            return typeName;
        }

        /// <summary>
        /// Obtains the localized string in the update configuration file
        /// </summary>
        /// <param name="updateNode">Update node document</param>
        /// <param name="defaultValue">Default value to use if none are found</param>
        /// <returns>Localized name</returns>
        private string GetResourceNameTranslation(XElement updateNode, string defaultValue)
        {
            XElement resNameElement = updateNode.XPathSelectElement(string.Format("Name[@lang='{0}']", Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName));
            if (resNameElement != null)
            {
                return resNameElement.Value;
            }

            // didn't find a translations
            return defaultValue;
        }

        /// <summary>
        /// Obtains a node attribute and attempts to determine if it is available
        /// </summary>
        /// <param name="updateNode">Document node</param>
        /// <param name="attributeName">Attribut name</param>
        /// <returns>Attribute value, if any</returns>
        private string GetAttributeValue(XElement updateNode, string attributeName)
        {
            string value = null;

            // Determine the version stuff
            XAttribute versionAttribute = updateNode.Attribute(attributeName);
            if (versionAttribute != null)
            {
                value = versionAttribute.Value;
            }

            return value;
        }

        /// <summary>
        /// Obtains the update group from the list
        /// </summary>
        /// <param name="listViewControl">List view to use</param>
        /// <param name="groupProperty">Property to group by</param>
        private void GetUpdateGroups(ListView listViewControl, string groupProperty)
        {
            // This will display all appropriate information
            CollectionView defaultCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(listViewControl.ItemsSource);
            listViewControl.ItemsSource = defaultCollectionView;

            // Sort it first
            defaultCollectionView.SortDescriptions.Clear();
            defaultCollectionView.GroupDescriptions.Clear();

            defaultCollectionView.SortDescriptions.Add(new SortDescription(groupProperty, ListSortDirection.Ascending));

            // Add the new items
            defaultCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(groupProperty));
        }

        /// <summary>
        /// Find an assemble with the specified assembly name 
        /// </summary>
        /// <param name="assemblyFileName">Assembly name</param>
        /// <returns>An assembly if found</returns>
        private Assembly FindAssembly(string assemblyFileName)
        {
            Assembly[] asmCollection = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in asmCollection)
            {
                try
                {
                    if (assemblyFileName.Equals(Path.GetFileName(asm.Location), StringComparison.OrdinalIgnoreCase))
                    {
                        return asm;
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Get all the types that implement an interface
        /// </summary>
        /// <typeparam name="T">Type to find implementations</typeparam>
        /// <returns>Enumeration of types that implement T</returns>
        private IEnumerable<Type> GetAllTypesThatImplementInterface<T>()
        {
            Collection<Type> classesToReturn = new Collection<Type>();
            Type t = typeof(T);

            Assembly[] asmCollection = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in asmCollection)
            {
                try
                {
                    // Get the type
                    Type[] asmTypes = asm.GetTypes();
                    foreach (Type type in asmTypes)
                    {
                        if (!type.IsInterface && !type.IsAbstract && type.GetInterfaces().Contains(t))
                        {
                            classesToReturn.Add(type);
                        }
                    }
                }
                catch
                {
                    // Continue if can't process this assembly
                }
            }

            return classesToReturn;
        }

        internal void SetPanelConfiguration(UpdatesConfiguration panelConfiguraiton)
        {
            this.ResourceUpdateConfiguration = panelConfiguraiton;
            this.TabUpdatesConfiguration.DataContext = this.ResourceUpdateConfiguration;
        }

        internal UpdatesConfiguration GetPanelConfiguraiton()
        {
            if (this.UpdateItems != null)
            {
                // Detect any updates applied since the initialization
                foreach (UpdateItem updatedItems in this.UpdateItems)
                {
                    if (updatedItems.ItemUpdateStatus == UpdateStatus.AlreadyUpdated)
                    {
                        // Remove any update that is referenced, because we are updating it dtatus.
                        InstalledUpdaate currInstalledUpdate = this.ResourceUpdateConfiguration.InstalledUpdates.FirstOrDefault(u => u.Name.Equals(updatedItems.PackageContent, StringComparison.OrdinalIgnoreCase));
                        if (currInstalledUpdate != null)
                        {
                            this.ResourceUpdateConfiguration.InstalledUpdates.Remove(currInstalledUpdate);
                        }

                        // Record the applied update
                        this.ResourceUpdateConfiguration.InstalledUpdates.Add(new InstalledUpdaate()
                        {
                            Name = updatedItems.PackageContent,
                            UpdatedVersion = updatedItems.Version
                        });
                    }
                }
            }

            return this.ResourceUpdateConfiguration;
        }
    }
}
