namespace Component.Images.DockPanels
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Bible.Common;
    using Bible.Common.Actions;
    using Source.ImageData;

    /// <summary>
    ///     Interaction logic for ImagesManagerPanel.xaml
    /// </summary>
    public partial class ImagesManagerPanel
    {
        private const string IMAGES_FOLDER = @"Images\";
        private const string DEFAULT_FILE = "Default";
        /// <summary>
        /// Layout files are named after a culture plus this extension, for example "en-US.mgmp",
        /// "en.mgmp" or "Default.mgmp". Files with this extension are skipped when a folder is
        /// scanned for images.
        /// </summary>
        private const string IMAGES_CONFIG_EXT = ".mgmp";
        /// <summary>
        /// Set only once ReadFiles has finished, so closing before the background load has run
        /// writes no layout files.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ImagesManagerPanel" /> class.
        /// </summary>
        public ImagesManagerPanel()
        {
            InitializeComponent();

            LocalFiles = new Collection<Component.Images.Objects.SourceFileLocation>();
            ImagesGroups = new Collection<Component.Images.Objects.BaseFileItem>();
        }

        /// <summary>
        ///     Gets or sets the images groups.
        /// </summary>
        /// <value>The images groups.</value>
        private Collection<Component.Images.Objects.BaseFileItem> ImagesGroups { get; set; }

        /// <summary>
        ///     Gets or sets the local files.
        /// </summary>
        /// <value>The local files.</value>
        private Collection<Component.Images.Objects.SourceFileLocation> LocalFiles { get; set; }

        /// <summary>
        ///     Gets the images configuration file.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        /// <returns>
        ///     the file path to use.
        /// </returns>
        private string GetImagesConfigFile(string imagePath)
        {
            // Try to find current culture
            var cultureName = Thread.CurrentThread.CurrentCulture.Name;
            // Looks for the full culture first and then its parent, for example "en-US.mgmp" and
            // then "en.mgmp".
            var configFile = Path.Combine(imagePath, cultureName + IMAGES_CONFIG_EXT);
            if (File.Exists(configFile))
            {
                return configFile;
            }

            // Try parent culture
            cultureName = Thread.CurrentThread.CurrentCulture.Parent.IetfLanguageTag;
            configFile = Path.Combine(imagePath, cultureName + IMAGES_CONFIG_EXT);
            if (File.Exists(configFile))
            {
                return configFile;
            }

            // Get the default one
            cultureName = DEFAULT_FILE;
            // Returned even when the file does not exist. The caller checks for it, and
            // SaveConfiguration writes a scanned layout to this path, so a later load reads that
            // file instead of scanning the folder again.
            return Path.Combine(imagePath, cultureName + IMAGES_CONFIG_EXT);
        }

        /// <summary>
        ///     Reads the files and populates the sources.
        /// </summary>
        private void ReadFiles()
        {
            // Loaded comes again each time the panel's tab is shown; the folders are read only once.
            if (this._isLoaded)
            {
                return;
            }

            // Get the sources
            var imagesLocation = Path.Combine(CommonFunctions.GetApplicationRootFolder(), IMAGES_FOLDER);
            // Fills LocalFiles. A folder's source is added before its sub-folders' sources.
            this.GetImagesFiles(imagesLocation);

            // Merge the images based on existing ones
            foreach (var file in this.LocalFiles)
            {
                // Each source carries the full folder chain from the images root, so merging by
                // name joins the same folder from different sources into one tree node.
                foreach (var item in file.LocalImagesGroups)
                {
                    this.MergeGroups(this.ImagesGroups, item);
                }
            }

            // Collection<T> raises no change notifications, so the tree is bound only after all
            // merging has finished.
            this.ImagesTreeItems.ItemsSource = this.ImagesGroups;
            this._isLoaded = true;
        }

        /// <summary>
        ///     Gets the images files.
        /// </summary>
        /// <param name="directory">The directory.</param>
        private void GetImagesFiles(string directory)
        {
            // A missing images folder leaves the tree empty.
            if (!Directory.Exists(directory))
            {
                return;
            }

            // Go through all directories
            var directories = Directory.EnumerateDirectories(directory);
            foreach (var innerDirectory in directories)
            {
                // Create a local source object
                var configurationFile = this.GetImagesConfigFile(innerDirectory);
                var localSource = new Objects.SourceFileLocation();
                localSource.Location = configurationFile;

                // Try to read the configuration file first
                if (File.Exists(configurationFile))
                {
                    localSource.LocalImagesGroups =
                        Bible.Common.XML.Serialization.XmlDeserialize<Collection<Objects.BaseFileItem>>(configurationFile);
                    // SaveConfiguration skips sources marked this way, so a layout read from a
                    // file is never written back.
                    localSource.LoadedFromConfiguration = true;
                }
                else
                {
                    // Explode the directory structure
                    // The list is taken before any file is renamed, so a renamed file is not met again.
                    var filesToExplore = Directory.GetFiles(innerDirectory);
                    Objects.Group currentGroup = null;
                    // A folder with no files gets no group chain. Its sub-folders are still
                    // scanned below and build their own chains.
                    if (filesToExplore.Count() > 0)
                    {
                        var computedLocation = Path.Combine(CommonFunctions.GetApplicationRootFolder(), IMAGES_FOLDER);
                        // With root "C:\App\", the folder "C:\App\Images\Maps\Israel" gives
                        // "Maps\Israel" and the names "Maps" and "Israel". The group for the last
                        // name receives this folder's files.
                        var relativeLocation = innerDirectory.Substring(computedLocation.Length);
                        var folderNames = relativeLocation.Split("\\/".ToArray());
                        currentGroup = new Objects.Group { ItemType = Objects.ItemType.Folder, Name = folderNames[0] };
                        localSource.LocalImagesGroups.Add(currentGroup);
                        for (var folderIndex = 1; folderIndex < folderNames.Length; folderIndex++)
                        {
                            var nextGroup = new Objects.Group
                            {
                                ItemType = Objects.ItemType.Folder, 
                                Name = folderNames[folderIndex]
                            };

                            currentGroup.ChildGroups.Add(nextGroup);
                            currentGroup = nextGroup;
                        }
                    }

                    // Iterate through the inner files
                    var sequence = 1;
                    foreach (var currentImage in filesToExplore)
                    {
                        var currentExtension = Path.GetExtension(currentImage);
                        // The comparison is ordinal and case-sensitive, so only the exact
                        // extension is skipped.
                        if (!currentExtension.Equals(IMAGES_CONFIG_EXT))
                        {
                            var folderName = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(currentImage));
                            // Files are renamed on disk to the folder name plus a six-digit count.
                            // For example, the third image in "Israel" becomes "Israel000003.jpg".
                            // The count covers only non-layout files in this folder.
                            var newName = Path.Combine(Path.GetDirectoryName(currentImage), string.Format("{0}{1:d6}{2}", folderName, sequence, currentExtension));
                            // A name that another file holds from an earlier scan is passed over.
                            while (File.Exists(newName) && !newName.Equals(currentImage, StringComparison.OrdinalIgnoreCase))
                            {
                                newName = Path.Combine(Path.GetDirectoryName(currentImage), string.Format("{0}{1:d6}{2}", folderName, ++sequence, currentExtension));
                            }

                            File.Move(currentImage, newName);

                            Objects.SourceFile singleItem = new Objects.SourceFile();
                            // Name and Description come from the file name before the rename.
                            singleItem.Description = Path.GetFileNameWithoutExtension(currentImage);
                            singleItem.Name = Path.GetFileNameWithoutExtension(currentImage);
                            // Scanned files are always Drawing; Picture and Map come only from
                            // layout files.
                            singleItem.ItemType = Objects.ItemType.Drawing;
                            // Stored relative to the application root, for example
                            // "Images\Maps\Israel\Israel000003.jpg" with root "C:\App\".
                            singleItem.FileLocation = newName.Substring(CommonFunctions.GetApplicationRootFolder().Length);
                            currentGroup.ChildGroups.Add(singleItem);
                            sequence++;
                        }
                    }
                }

                // Folders that produced no items are not kept, so nothing is saved for them.
                if (localSource.LocalImagesGroups != null && localSource.LocalImagesGroups.Count > 0)
                {
                    this.LocalFiles.Add(localSource);
                }

                // Sub-folders are scanned only when this folder had no layout file, after its own entry,
                // so the merge writes their items into this folder's layout.
                if (!localSource.LoadedFromConfiguration)
                {
                    this.GetImagesFiles(innerDirectory);
                }
            }
        }

        /// <summary>
        ///     Saves the configuration.
        /// </summary>
        public void SaveConfiguration()
        {
            if (this._isLoaded)
            {
                foreach (var file in this.LocalFiles)
                {
                    // Only layouts built by scanning are written, each to its own Location.
                    if (!file.LoadedFromConfiguration)
                    {
                        Bible.Common.XML.Serialization.XmlSerialize(file.LocalImagesGroups, file.Location);
                    }
                }
            }
        }

        /// <summary>
        ///     Merges the groups.
        /// </summary>
        /// <param name="ImagesGroups">The images groups.</param>
        /// <param name="mediaItem">The media item.</param>
        private void MergeGroups(Collection<Objects.BaseFileItem> ImagesGroups, Objects.BaseFileItem mediaItem)
        {
            // Check the images group
            if (ImagesGroups != null)
            {
                // Check whether it is there
                var item = ImagesGroups.FirstOrDefault(i => i.Name.Equals(mediaItem.Name));
                // Names match case-sensitively and only among siblings at the same level. A new
                // name is added by reference, so later merges into that item also change the
                // source list it came from, which SaveConfiguration writes.
                if (item == null)
                {
                    // Not existing yet, add it
                    ImagesGroups.Add(mediaItem);
                }
                else
                {
                    // It is a group, add it properly
                    var group = item as Objects.Group;
                    // When the existing item is a file, the incoming item with the same name is
                    // dropped.
                    if (group != null)
                    {
                        var groupItem = mediaItem as Objects.Group;
                        if (groupItem != null)
                        {
                            foreach (var child in groupItem.ChildGroups)
                            {
                                this.MergeGroups(group.ChildGroups, child);
                            }
                        }
                        else
                        {
                            // Get the media item
                            var groupMedia = mediaItem as Objects.SourceFile;
                            if (groupMedia != null)
                            {
                                // A file named like an existing group goes inside that group
                                // rather than next to it.
                                group.ChildGroups.Add(groupMedia);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Start loading at background priority
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        // Queued at Background priority so the panel appears before the disk scan
                        // runs on the UI thread.
                        this.ReadFiles();
                    }));
        }

        /// <summary>
        ///     Handles the MouseDoubleClick event of the ImagesTreeItems control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void ImagesTreeItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Check input
            if (this.ImagesTreeItems.SelectedItem != null)
            {
                // Check for images
                var imageFileItem = this.ImagesTreeItems.SelectedItem as Objects.SourceFile;
                // Only files open; double-clicking a group does nothing here.
                if (imageFileItem != null)
                {
                    // Send a message
                    MessengerInfoMessage.SendMessage(
                        Properties.Resources.ModuleName, string.Format("{0} {1} {2}", Properties.Resources.OpenText, imageFileItem.ItemType, imageFileItem.Name), MessageType.info);

                    // Action based on the type
                    switch (imageFileItem.ItemType)
                    {
                        case Objects.ItemType.Map:
                            MessengerOpenDocument.Open(
                                Properties.Resources.ModuleName,
                                new OpenImageDocumentEventArgs(
                                    imageFileItem.FileLocation, 
                                    Properties.Resources.ModuleName, 
                                    Bible.Common.Actions.DocumentType.Map, 
                                    imageFileItem.Name, 
                                    CommonFunctions.GetImage(Properties.Resources.ImagesManager16), 
                                    imageFileItem.Description, 
                                    null));
                            break;
                        // Drawing and Picture both open as image documents.
                        case Objects.ItemType.Drawing:
                        case Objects.ItemType.Picture:
                            MessengerOpenDocument.Open(
                                Properties.Resources.ModuleName,
                                new OpenImageDocumentEventArgs(
                                    imageFileItem.FileLocation,
                                    Properties.Resources.ModuleName,
                                    Bible.Common.Actions.DocumentType.Image,
                                    imageFileItem.Name,
                                    CommonFunctions.GetImage(Properties.Resources.ImagesManager16),
                                    imageFileItem.Description, 
                                    null));
                            break;
                    }
                }
            }
        }
    }
}
