namespace Component.ResourceUpdates.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Bible.Common.Resource;

    /// <summary>
    /// Reads the update definition (Update.xml) into the update items of the resource updates panel
    /// </summary>
    public class UpdateDefinitionReader
    {
        /// <summary>
        /// Resource handlers found in the system, keyed by their full type name
        /// </summary>
        private Dictionary<string, IResourceHandler> _resourceHandlers;

        internal Dictionary<string, IResourceHandler> ResourceHandlers
        {
            get
            {
                return this._resourceHandlers;
            }
        }

        /// <summary>
        /// Stores the location when the resource updates are downloaded
        /// </summary>
        private String DownloadFolderLocation { get; set; }

        public UpdatesConfiguration ResourceUpdateConfiguration { get; set; }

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

        public UpdateDefinitionReader(ObservableCollection<UpdateItem> updateItems, string downloadFolderLocation)
        {
            this.UpdateItems = updateItems;
            this.DownloadFolderLocation = downloadFolderLocation;
        }

        /// <summary>
        /// Find all system resource handler
        /// </summary>
        public void GetSystemResourceHandlers()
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

        /// <summary>
        /// Run update and apply it to the update items
        /// </summary>
        /// <param name="updatesDefFileLocation">The downloaded update definition</param>
        /// <returns>The update definition document</returns>
        public XElement RunUpdateCheck(string updatesDefFileLocation)
        {
            // Clear the downloaded files
            this.UpdateItems.Clear();

            XElement updateConfiguration;
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(updatesDefFileLocation, readerSettings))
            {
                updateConfiguration = XElement.Load(reader);
            }

            this.CheckAndChangeUpdateServerUrl(updateConfiguration);

            // Find a node with the specific update item
            XElement updatesNode = updateConfiguration.Element("Updates");
            if (updatesNode != null)
            {
                // Check for software updates first
                this.CheckSoftwareUpdates(updatesNode);

                // Check for resource updates next
                this.CheckForResourceUpdates(updatesNode);
            }

            return updateConfiguration;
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
                                if (sysVersion > updateItem.Version)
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
        internal string GetReadableLanguageName(string langCode)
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
        internal string GetAttributeValue(XElement updateNode, string attributeName)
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
    }
}
