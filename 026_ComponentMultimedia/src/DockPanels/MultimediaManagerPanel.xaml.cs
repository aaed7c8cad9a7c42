using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;
using System.Collections.Generic;
using Bible.Common;
using IO = System.IO;
using System.Threading;
using Component.Multimedia.Objects;
using Bible.Common.XML;

namespace Component.Multimedia.DockPanels
{
    /// <summary>
    /// This tool panel is used to show and manage the audio and visual multimedia.
    /// </summary>
    public partial class MultimediaManagerPanel : UserControl
    {
        #region Constants

        /// <summary>
        /// The constant used for the root folder with the media items
        /// </summary>
        private const string MULTIMEDIA_FOLDER = "Multimedia\\";

        /// <summary>
        /// The constant used for the default media.
        /// </summary>
        private const string DEFAULT_FILE = "Default";

        /// <summary>
        /// The constant used for the multimedia configuration extension
        /// </summary>
        private const string MULTIMEDIA_CONFIG_EXT = ".mdia";

        #endregion Constants

        #region Variables

        /// <summary>
        /// The value that indicates if the panel is fully loaded.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// The value that indicates if the progress bar is being updated and should not seek, when the value is changed by the user.
        /// </summary>
        private bool _timerUpdatingProgrss;

        /// <summary>
        /// The timer used to update the progress of the bass player.
        /// </summary>
        private System.Timers.Timer Timer;

        #endregion Variables

        #region Properties

        /// <summary>
        /// The command to open documents to show or hide comments for.
        /// </summary>
        public object DocumentToShowCommentFor { get; set; }

        /// <summary>
        /// The collection of multimedia files loaded
        /// </summary>
        public Collection<BaseFileItem> MultimediaGroups { get; set; }

        /// <summary>
        /// The collection of the files loaded from the disk
        /// </summary>
        private Collection<SourceFileLocation> LocalFiles { get; set; }

        /// <summary>
        /// The current sound player
        /// </summary>
        private MP3Player SoundPlayer { get; set; }

        /// <summary>
        /// The state of the current sound being played.
        /// </summary>
        private PlayerState PlayerStateValue { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the MultimediaManagerPanel class
        /// </summary>
        public MultimediaManagerPanel()
        {
            // The player's events set all button, slider and state values; the click handlers only
            // call the player and never set PlayerStateValue themselves.
            InitializeComponent();
            this.MultimediaGroups = new Collection<BaseFileItem>();
            this.LocalFiles = new Collection<SourceFileLocation>();
            this.PlayerStateValue = PlayerState.Stopped;
            this.PlayerStateMessage.Text = this.PlayerStateValue.ToString();
            this.SoundPlayer = new MP3Player();
            this.SoundPlayer.OpenFile += new MP3Player.OpenFileEventHandler(this.SoundPlayer_OpenFile);
            this.SoundPlayer.PlayFile += new MP3Player.PlayFileEventHandler(this.SoundPlayer_PlayFile);
            this.SoundPlayer.StopFile += new MP3Player.StopFileEventHandler(this.SoundPlayer_StopFile);
            this.SoundPlayer.PauseFile += new MP3Player.PauseFileEventHandler(this.SoundPlayer_PauseFile);
            
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, so its handler must go
            // through the Dispatcher before touching controls.
            Timer = new System.Timers.Timer();
            // One tick per second matches the slider, whose scale is whole seconds.
            Timer.Interval = 1000;
            Timer.Elapsed += new ElapsedEventHandler(this._timer_Elapsed);
            MultimediaButtonPlay.IsEnabled = false;
            MultimediaButtonPause.IsEnabled = false;
            MultimediaButtonStop.IsEnabled = false;
            // Play and Pause sit in the same Grid cell, so only one of them is shown at a time.
            MultimediaButtonPause.Visibility = System.Windows.Visibility.Hidden;
            PlayProgress.IsEnabled = false;
        }

        #endregion Constructor

        #region Config

        /// <summary>
        /// Get the configuration file to be used to describe the audio 
        /// </summary>
        /// <param name="multimediaPath">The path for the files description</param>
        /// <returns>Returns the full file name to use.</returns>
        private string GetMultimediaConfigFile(string multimediaPath)
        {
            // The lookup order is full culture name, then its parent, then Default. For "de-DE"
            // that is "de-DE.mdia", then "de.mdia", then "Default.mdia".
            string currentCultureName = Thread.CurrentThread.CurrentCulture.Name;
            string bibleConfigFileName = IO.Path.Combine(multimediaPath, 
                currentCultureName + MULTIMEDIA_CONFIG_EXT);
            if (IO.File.Exists(bibleConfigFileName))
            {
                return bibleConfigFileName;
            }
            currentCultureName = Thread.CurrentThread.CurrentCulture.Parent.IetfLanguageTag;
            bibleConfigFileName = IO.Path.Combine(multimediaPath,
                currentCultureName + MULTIMEDIA_CONFIG_EXT);
            if (IO.File.Exists(bibleConfigFileName))
            {
                return bibleConfigFileName;
            }
            // The Default path is returned even when that file does not exist. Callers check for
            // it, and a newly generated description is saved under this name.
            currentCultureName = DEFAULT_FILE;
            return IO.Path.Combine(multimediaPath, currentCultureName + MULTIMEDIA_CONFIG_EXT);
        }

        #endregion Config

        #region Multimedia Files

        /// <summary>
        /// Read the audio and image multimedia files.
        /// </summary>
        private void ReadFiles()
        {
            // Loaded comes again each time the panel's tab is shown; the folders are read only once.
            if (_isLoaded)
            {
                return;
            }

            string path = IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), MULTIMEDIA_FOLDER);
            // Fills LocalFiles with one entry per folder that has items; the tree below is built
            // only from those entries.
            GetMultimediaFiles(path);

            foreach (SourceFileLocation sourceFile in LocalFiles)
            {
                foreach (BaseFileItem mediaItem in sourceFile.LocalMultimediaGroups)
                {
                    // Entries from different folders are merged by name, so same-named groups
                    // appear as one node.
                    MergeGroups(MultimediaGroups, mediaItem);

                }
            }            
            // Collection<T> raises no change notifications, so ItemsSource is set only after the
            // whole tree is built.
            this.MultimediaTreeItems.ItemsSource = this.MultimediaGroups;
            // SaveConfiguration does nothing until this flag is set.
            _isLoaded = true;
        }

        /// <summary>
        /// Reads the multimedia directory and its subdirectories. Also fills the multimedia description files where necessary.
        /// </summary>
        /// <param name="directory">The root directory with the multimedia description</param>
        private void GetMultimediaFiles(string directory)
        {
            // A missing media folder leaves the tree empty.
            if (!IO.Directory.Exists(directory))
            {
                return;
            }
            
            // Only subfolders are catalogued; files lying directly in the given folder are never
            // read.
            IEnumerable<string> subDirs = IO.Directory.EnumerateDirectories(directory);
	        foreach (string subDir in subDirs)
            {
                string configFile = GetMultimediaConfigFile(subDir);

                SourceFileLocation sourceFile = new SourceFileLocation();
                sourceFile.Location = configFile;
                // A folder with a description is taken from that file alone. Its subfolders are
                // not scanned, because the recursion runs only for a folder without one.
                if (IO.File.Exists(configFile))
                {//The configuration file exists, we have description
                    sourceFile.LocalMultimediaGroups =
                        Bible.Common.XML.Serialization.XmlDeserialize<Collection<BaseFileItem>>(configFile);
                    // Marks the entry so SaveConfiguration never overwrites a description read
                    // from disk.
                    sourceFile.LoadedFromConfiguration = true;
                }
                else
                {//There is no configuration file, create one
                    //1 Check if there are multimedia files in the current directory
                    // The list is taken before any file is renamed, so a renamed file is not met again.
                    IEnumerable<string> fileList = IO.Directory.GetFiles(subDir);
                    Group rootGroup = null;
                    // Builds one nested Group per path segment below the media root. For
                    // "Psalms\Choir" the files go into the "Choir" group inside "Psalms".
                    if (fileList.Count() > 0)
                    {
                        string root = IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), MULTIMEDIA_FOLDER);
                        // Relies on subDir starting with the media root path, which holds because
                        // every folder scanned here descends from that path.
                        string fileNames = subDir.Substring(root.Length);
                        string[] folders = fileNames.Split(new char[] {'\\', '/'});

                        rootGroup = new Group() { ItemType = ItemType.Folder, Name = folders[0] };
                        sourceFile.LocalMultimediaGroups.Add(rootGroup);
                        for (int i = 1; i < folders.Length; i++)
                        {
                            Group subGroup = new Group() { ItemType = ItemType.Folder, Name = folders[i] };
                            rootGroup.ChildGroups.Add(subGroup);
                            rootGroup = subGroup;     
                        }
                    }
                    // Numbering restarts at 1 in every folder.
                    int mediaFileIndex = 1;

                    foreach (string file in fileList)
                    {
                        string fileExt = IO.Path.GetExtension(file);
                        // The comparison is ordinal and case-sensitive, so only files ending
                        // exactly in ".mdia" are left out.
                        if (!fileExt.Equals(MULTIMEDIA_CONFIG_EXT))
                        {
                            string parentDirName = IO.Path.GetFileNameWithoutExtension(IO.Path.GetDirectoryName(file));
                            var newFileName = IO.Path.Combine(IO.Path.GetDirectoryName(file), 
                                string.Format("{0}{1:d6}{2}", parentDirName, mediaFileIndex, fileExt));
                            // A name that another file holds from an earlier scan is passed over.
                            while (IO.File.Exists(newFileName) && !newFileName.Equals(file, StringComparison.OrdinalIgnoreCase))
                            {
                                newFileName = IO.Path.Combine(IO.Path.GetDirectoryName(file),
                                    string.Format("{0}{1:d6}{2}", parentDirName, ++mediaFileIndex, fileExt));
                            }
                            IO.File.Move(file, newFileName);
                            SourceFile fileInfo = new SourceFile()
                            {
                                Description = IO.Path.GetFileNameWithoutExtension(file),
                                Name = IO.Path.GetFileNameWithoutExtension(file),
                                ItemType = ItemType.Music,
                                FileLocation = newFileName.Substring(CommonFunctions.GetApplicationRootFolder().Length)
                            };                            
                            // rootGroup is never null here, because this loop only runs when the
                            // folder has files, and in that case the group chain was built.
                            rootGroup.ChildGroups.Add(fileInfo);
                            mediaFileIndex++;
                        }
                    }
                }
                // Entries with no items are dropped, so an empty folder gets no description file
                // on save.
                if (sourceFile.LocalMultimediaGroups != null && sourceFile.LocalMultimediaGroups.Count > 0)
                {
                    LocalFiles.Add(sourceFile);
                }
                // Each subfolder becomes its own entry with its own description file, after this folder's
                // entry, so the merge writes its items into this folder's description too.
                if (!sourceFile.LoadedFromConfiguration)
                {
                    GetMultimediaFiles(subDir);
                }
            }
        }

        /// <summary>
        /// Merges the given media item with the given list of media items.
        /// </summary>
        /// <param name="multimediaGroups">The main media types collection.</param>
        /// <param name="mediaItem">The media item to try to merge to the given collection.</param>
        private void MergeGroups(Collection<BaseFileItem> multimediaGroups, BaseFileItem mediaItem)
        {
            if (multimediaGroups != null)
            {
                // Names are matched ordinally and case-sensitively, and only among the items at
                // this level.
                BaseFileItem item = multimediaGroups.FirstOrDefault(i => i.Name.Equals(mediaItem.Name));
                if (item == null)
                {// The item was not found, add it to the collection
                    // The item is added as the same instance, not a copy.
                    multimediaGroups.Add(mediaItem);
                    return;

                }
                else
                {
                    // When the existing item is a file, an incoming item with the same name is not
                    // added.
                    if (item is Group)
                    {
                        Group mi = item as Group;
                        // When both are groups, their children are merged level by level.
                        if (mediaItem is Group)
                        {//Could be merged, check the sub items first
                            Group subItem = mediaItem as Group;
                            foreach (var itemToMerge in subItem.ChildGroups)
                            {
                                MergeGroups(mi.ChildGroups, itemToMerge);
                            }
                        }
                        else
                        {
                            // A file whose name matches a group is placed inside that group.
                            SourceFile sh = mediaItem as SourceFile;
                            if (sh != null)
                            {
                                mi.ChildGroups.Add(sh);
                            }
                        }
                    }
                }
            }
        }

        #endregion Multimedia Files

        #region Event handlers

        /// <summary>
        /// Load the data in the Loaded event
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Background priority lets the panel render before the folder scan and file renaming
            // run. The work still runs on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                this.ReadFiles();
            }
            ));
        }

        /// <summary>
        /// Fires when the selected item has been changed and sets the player
        /// controls accordingly.
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        private void MultimediaTreeItems_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.MultimediaTreeItems.SelectedItem != null)
            {
                BaseFileItem mediaItem = this.MultimediaTreeItems.SelectedItem as BaseFileItem;

                switch (mediaItem.ItemType)
                {
                    // Playable types enable Play unless a track is already playing.
                    case ItemType.Music:
                    case ItemType.Film:
                    case ItemType.SoundTrack:
                        MultimediaButtonPlay.IsEnabled = !(PlayerStateValue == PlayerState.Playing);
                        MultimediaButtonPause.IsEnabled = !(PlayerStateValue == PlayerState.Stopped);
                        MultimediaButtonStop.IsEnabled = !(PlayerStateValue == PlayerState.Stopped);
                        PlayProgress.IsEnabled = !(PlayerStateValue == PlayerState.Stopped);
                        break;
                    // For folders, Play stays disabled, but Pause, Stop and the slider still
                    // control the loaded track.
                    default:
                        MultimediaButtonPlay.IsEnabled = false;
                        MultimediaButtonPause.IsEnabled = !(PlayerStateValue == PlayerState.Stopped);
                        MultimediaButtonStop.IsEnabled = !(PlayerStateValue == PlayerState.Stopped);
                        PlayProgress.IsEnabled = !(PlayerStateValue == PlayerState.Stopped);
                        break;
                }
            }
        }

        /// <summary>
        /// Plays the selected multimedia item.
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        private void MultimediaButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            if (PlayerStateValue != PlayerState.Playing)
            {
                if (this.MultimediaTreeItems.SelectedItem != null)
                {
                    SourceFile mediaItem = this.MultimediaTreeItems.SelectedItem as SourceFile;
                    if (mediaItem != null && mediaItem.ItemType != ItemType.Folder)
                    {
                        // The paused track is matched to the selection by the name shown in
                        // PlayerMessage, not by path. Two files with the same Name therefore count
                        // as the same track.
                        if (PlayerMessage.Text == mediaItem.Name && PlayerStateValue == PlayerState.Paused)
                        {
                            SoundPlayer.Pause();
                        }
                        else
                        {
                            // Any other selection is opened and started from the beginning.
                            this.PlayerMessage.Text = mediaItem.Name;
                            SoundPlayer.Open(mediaItem.FileLocation);
                            SoundPlayer.Looping = false;
                            SoundPlayer.Play();
                        }
                    }
                }
            }
            else
            {
                SoundPlayer.Play();
            }
        }

        /// <summary>
        /// Pauses the currently played multimedia item.
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        private void MultimediaButtonPause_Click(object sender, RoutedEventArgs e)
        {
            if (this.SoundPlayer != null && PlayerStateValue != PlayerState.Stopped)
            {
                this.SoundPlayer.Pause();
            }
        }

        /// <summary>
        /// Stops the current multimedia item.
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        private void MultimediaButtonStop_Click(object sender, RoutedEventArgs e)
        {
            if (this.SoundPlayer != null && PlayerStateValue != PlayerState.Stopped)
            {
                this.SoundPlayer.Stop();
            }
        }

        /// <summary>
        /// Updates the progress of the played sound.
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // Setting the slider raises ValueChanged synchronously, and this flag keeps that
                // update from seeking.
                _timerUpdatingProgrss = true;
                // Converts milliseconds to whole seconds; for example, a position of 95400 becomes
                // 95.
                this.PlayProgress.Value = (int)(this.SoundPlayer.CurrentPosition / 1000);
                // The end is detected only when the position equals the length exactly.
                if (this.SoundPlayer.AudioLength == this.SoundPlayer.CurrentPosition)
                {
                    this.SoundPlayer.Stop();
                }
                _timerUpdatingProgrss = false;
            }));
        }

        /// <summary>
        /// Handles the event when the progress bar value has been changed and the value differs
        /// from the current audio position.
        /// </summary>
        /// <param name="sender">The caller of the handler.</param>
        /// <param name="e">The event arguments that are passed to this event handler.</param>
        private void PlayProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_timerUpdatingProgrss)
            {
                // Converts seconds back to milliseconds; for example, 95 becomes 95000.
                this.SoundPlayer.Seek((ulong)(PlayProgress.Value * 1000));
            }
        }

        #endregion Event handlers

        #region Sound player events

        /// <summary>
        /// Updates the form after the sound is paused.
        /// </summary>
        /// <param name="sender">The player that handles the multimedia elements.</param>
        /// <param name="paea">The event arguments that are passed to this event handler.</param>
        void SoundPlayer_PauseFile(object sender, PauseFileEventArgs paea)
        {
            // Stopping the timer freezes the slider at the paused position.
            this.Timer.Enabled = false;

            this.MultimediaButtonPlay.IsEnabled = true;
            this.MultimediaButtonPause.IsEnabled = true;
            this.MultimediaButtonStop.IsEnabled = true;

            // Play takes the shared cell back from Pause.
            this.MultimediaButtonPlay.Visibility = System.Windows.Visibility.Visible;
            this.MultimediaButtonPause.Visibility = System.Windows.Visibility.Hidden;
            this.PlayProgress.IsEnabled = true;


            
            this.PlayerStateValue = PlayerState.Paused;
            this.PlayerStateMessage.Text = Enum.GetName(this.PlayerStateValue.GetType(), this.PlayerStateValue);
        }

        /// <summary>
        /// Updates the form after the sound is stopped.
        /// </summary>
        /// <param name="sender">The player that handles the multimedia elements.</param>
        /// <param name="sea">The event arguments that are passed to this event handler.</param>
        void SoundPlayer_StopFile(object sender, StopFileEventArgs sea)
        {
            this.Timer.Enabled = false;
            this.PlayProgress.Value = 0;
            this.MultimediaButtonPlay.IsEnabled = true;
            this.MultimediaButtonPause.IsEnabled = false;
            this.MultimediaButtonStop.IsEnabled = false;

            this.MultimediaButtonPlay.Visibility = System.Windows.Visibility.Visible;
            this.MultimediaButtonPause.Visibility = System.Windows.Visibility.Hidden;
            this.PlayProgress.IsEnabled = false;

            this.PlayerStateValue = PlayerState.Stopped;
            this.PlayerStateMessage.Text = this.PlayerStateValue.ToString();
        }

        /// <summary>
        /// Updates the form after the sound is played.
        /// </summary>
        /// <param name="sender">The player that handles the multimedia elements.</param>
        /// <param name="pea">The event arguments that are passed to this event handler.</param>
        void SoundPlayer_PlayFile(object sender, PlayFileEventArgs pea)
        {
            // The length is in whole seconds and truncated, so 185700 ms gives a maximum of 185.
            this.PlayProgress.Maximum = (int)(this.SoundPlayer.AudioLength / 1000);
            // Starts the once-per-second slider update.
            this.Timer.Enabled = true;
            this.MultimediaButtonPlay.IsEnabled = false;
            this.MultimediaButtonPause.IsEnabled = true;
            this.MultimediaButtonStop.IsEnabled = true;

            this.MultimediaButtonPlay.Visibility = System.Windows.Visibility.Hidden;
            this.MultimediaButtonPause.Visibility = System.Windows.Visibility.Visible;
            this.PlayProgress.IsEnabled = true;

            this.PlayerStateValue = PlayerState.Playing;
            this.PlayerStateMessage.Text = this.PlayerStateValue.ToString();
        }

        /// <summary>
        /// Updates the form after the sound is opened and changes the buttons.
        /// </summary>
        /// <param name="sender">The player that handles the multimedia elements.</param>
        /// <param name="oea">The event arguments that are passed to this event handler.</param>
        void SoundPlayer_OpenFile(object sender, OpenFileEventArgs oea)
        {
            this.PlayProgress.Maximum = (int)(this.SoundPlayer.AudioLength / 1000);
            this.PlayProgress.Value = 0;
            // A newly opened file counts as Stopped until the player reports PlayFile.
            this.Timer.Enabled = false;
            this.MultimediaButtonPlay.IsEnabled = true;
            this.MultimediaButtonPause.IsEnabled = false;
            this.MultimediaButtonStop.IsEnabled = false;

            this.MultimediaButtonPlay.Visibility = System.Windows.Visibility.Visible;
            this.MultimediaButtonPause.Visibility = System.Windows.Visibility.Hidden;
            this.PlayProgress.IsEnabled = false;

            this.PlayerStateValue = PlayerState.Stopped;
            this.PlayerStateMessage.Text = this.PlayerStateValue.ToString();
        }
        #endregion Sound player events

        #region Plugin methods

        /// <summary>
        /// Save the loaded configuration file if any is loaded.
        /// </summary>
        public void SaveConfiguration()
        {
            // Nothing is saved if the tree was never read.
            if (_isLoaded)
            {
                this.SoundPlayer.Stop();
                foreach (SourceFileLocation fileLocation in this.LocalFiles)
                {
                    // Only descriptions generated in this session are written; files read from
                    // disk are never rewritten.
                    if (!fileLocation.LoadedFromConfiguration)
                    {
                        // Location holds the path chosen by GetMultimediaConfigFile. For a folder
                        // that had no description, that is always "Default.mdia".
                        Bible.Common.XML.Serialization.XmlSerialize(fileLocation.LocalMultimediaGroups, fileLocation.Location);
                    }
                }
            }
        }
        #endregion Plugin methods
    }
}
