using System;
using System.Collections.Generic;
using System.Linq;
using Bible.Data.Common;
using System.ComponentModel;
using Source.BibleData;
using Bible.Common.Resource;
using System.Collections.ObjectModel;
using Source.CommentaryData.Resource;
using System.IO;
using Bible.Common;
using System.Threading;
using Bible.Common.Data;
using System.ComponentModel.Design;
using System.Resources;


namespace Source.CommentaryData
{
    /// <summary>
    /// A CommentId of Guid.Empty marks a comment not yet stored, and AddOrUpdateComment then
    /// assigns a new id. Location must hold at least one range and CommentText must be non-empty,
    /// or saving throws ArgumentException.
    /// </summary>
    public class Comment
    {
        /// <summary>
        /// Unique comment idenfier
        /// </summary>
        public Guid CommentId { get; set; }

        /// <summary>
        /// Where the comment appies to 
        /// </summary>
        public VerseRangeCollection Location { get; set; }

        /// <summary>
        /// Title attached to the comment
        /// </summary>
        public string CommentTitle { get; set; }

        /// <summary>
        /// Comment text
        /// </summary>
        public string CommentText { get; set; }
    }

    /// <summary>
    /// Main class for presenting information about commentaries
    /// </summary>
    public class CommentaryInfo : INotifyPropertyChanged, IStudyResource
    {
        #region Static

        /// <summary>
        /// Gets fired when available commentaries list is changed
        /// </summary>
        public static event AvailableResourcesChangedEventHandler AvailableResourcesChanged;

        /// <summary>
        /// Global commentary folder
        /// </summary>
        internal const string GLOBALDICTIONARYSFOLDER = "Comm";

        /// <summary>
        /// Get available commentaries
        /// </summary>
        /// <returns></returns>
        public static Collection<CommentaryInfo> FindAvailableCommentaries()
        {
            // An empty list also triggers a rescan, so with no commentaries installed every call
            // reads the folder again. NotifyNumberOfAvailableResourcesChanged clears the list,
            // which forces the next call here to rescan disk.
            if (AvailableCommentaries == null || AvailableCommentaries.Count == 0)
            {
                AvailableCommentaries = CommentaryManager.GetAvailalbeCommentaries(new Collection<String>
                    {
                        Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER)
                    });
            }
            // Callers get the cached instance itself, so their collection empties when a change
            // notification clears it.
            return AvailableCommentaries;
        }

        /// <summary>
        /// Delete source file
        /// </summary>
        /// <param name="fileName"></param>
        public static void DeleteSourceFile(string fileName)
        {
            // A null or empty name does nothing and raises no event.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (Path.IsPathRooted(fileName))
                {
                    // Looked up before the file is deleted so the event can carry the removed
                    // entry. It is null when the path was never listed, and the event is still
                    // raised.
                    CommentaryInfo dictionaryToRemove = AvailableCommentaries.FirstOrDefault(b => b.SourcePath.Equals(fileName, StringComparison.CurrentCultureIgnoreCase));
                    CommentaryManager.DeleteSourceFile(null, fileName);
                    if (dictionaryToRemove != null)
                    {
                        AvailableCommentaries.Remove(dictionaryToRemove);
                    }
                    NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, dictionaryToRemove);
                }
                else
                {
                    // Matches on file name only, so "x.cm" finds a listed commentary whatever
                    // folder it sits in.
                    CommentaryInfo bookByName = AvailableCommentaries.FirstOrDefault(b => Path.GetFileName(fileName).Equals(Path.GetFileName(b.SourcePath), StringComparison.CurrentCultureIgnoreCase));
                    if (bookByName != null)
                    {
                        CommentaryManager.DeleteSourceFile(null, bookByName.SourcePath);
                        AvailableCommentaries.Remove(bookByName);
                        NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, bookByName);
                    }
                    else
                    {
                        // With no listed match, the name is passed on as is. The manager appends
                        // ".cm" and searches the global folder and its subfolders.
                        CommentaryManager.DeleteSourceFile(new Collection<string> 
                        {
                            Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER)
                        },fileName);
                        NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, null);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets full path to the source
        /// </summary>
        public String SourcePath { get; private set; }

        /// <summary>
        /// Source name
        /// </summary>
        private string _name;
        public String Title
        {
            get { return _name; }
            set
            {
                _name = value;
                // Raised on every set, even when the value is unchanged; Code behaves the same
                // way.
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Source short name
        /// </summary>
        private string _ShortNamee;
        public String Code
        {
            get { return _ShortNamee; }
            set
            {
                _ShortNamee = value;
                OnPropertyChanged("Code");
            }
        }

        /// <summary>
        /// Source version
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Source language
        /// </summary>
        public String Language { get; set; }

        /// <summary>
        /// Source copyright
        /// </summary>
        public String Copyright { get; set; }

        /// <summary>
        /// Source type
        /// </summary>
        public String Type { get; set; }

        /// <summary>
        /// Get access to extended properties of the source
        /// </summary>
        public ExtendedPropertyCollection ExtendedProperties { get; private set; }

        /// <summary>
        /// Auxilary variables
        /// </summary>
        private static ObservableCollection<CommentaryInfo> AvailableCommentaries { get; set; } = new ObservableCollection<CommentaryInfo>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CommentaryInfo()
        {
            // Type is not written by SaveCommentaryInfo, and new files take the ResType column
            // default instead.
            Type = "Commentary"; // default type is Commentary which is for displaying purposes only
            // Default used until ReadCommentaryInfo fills in the stored value.
            Version = new Version(1, 0, 0, 0);
            ExtendedProperties = new ExtendedPropertyCollection();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourcePath">Full path to the source</param>
        public CommentaryInfo(String sourcePath) : this()
        {
            // Apart from this constructor, SourcePath is set only by SaveCommentaryInfo, and only
            // while it is still empty.
            SourcePath = sourcePath;
        }

        #region PropertyChanged Support

        /// <summary>
        /// Fire property change event
        /// </summary>
        /// <param name="name"></param>
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied first so that an unsubscribe between the null check and the
            // call can't leave a null handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// Save commentary information
        /// </summary>
        public void SaveCommentaryInfo()
        {
            bool AddToList = false;
            // An empty SourcePath marks a commentary that has no file yet. It is placed at
            // root\Comm\Code.cm, so Code "ABC" gives ...\Comm\ABC.cm.
            if (string.IsNullOrEmpty(SourcePath))
            {
                AddToList = true;
                SourcePath = System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER, Code + ".cm");
                // An existing file with the same code is replaced. Deletion is tried up to 10
                // times, 500 ms apart, so this waits about 5 s at most while the file is still
                // held open.
                if (File.Exists(SourcePath))
                {
                    for (int i = 0; i < 10; i++)
                    {
                        try
                        {
                            File.Delete(SourcePath);
                            // Pushes i past the bound so the loop stops after a successful delete.
                            i = 100;
                        }
                        catch
                        {

                            Thread.Sleep(500);
                        }

                        CommentaryInfo dictionaryToRemove = AvailableCommentaries.FirstOrDefault(c => c.Code.Equals(Code, StringComparison.OrdinalIgnoreCase));
                        if (dictionaryToRemove != null)
                        {
                            AvailableCommentaries.Remove(dictionaryToRemove);
                        }                        
                    }
                }
            }
            // The manager creates the file and tables if they are missing, then replaces the
            // single ResourceInfo row.
            CommentaryManager.SaveCommentaryInfo(this);
            if (AddToList)
            {
                AvailableCommentaries.Add(this);
            }
            // ResourceAdded is sent for a new file, and ResourceChanged when an existing file was
            // rewritten.
            NotifyNumberOfAvailableResourcesChanged(AddToList ? ResourceChangeType.ResourceAdded : ResourceChangeType.ResourceChanged, this);
        }

        #region Comment
        /// <summary>
        /// Modify comment
        /// </summary>
        /// <param name="comment"></param>
        public void UpdateComment(Comment comment)
        {
            // Same call as AddComment. An empty CommentId inserts, and any other id replaces that
            // comment's stored text and locations.
            CommentaryManager.AddOrUpdateComment(SourcePath, comment);
        }

        /// <summary>
        /// Get comments matchihng the verse
        /// </summary>
        /// <param name="verse"></param>
        /// <returns></returns>
        public Collection<Comment> GetCommentFor(VerseNumber verse)
        {
            // May return null when the file is still in an old format after one upgrade attempt.
            return CommentaryManager.GetCommentFor(SourcePath, verse);
        }

        /// <summary>
        /// Add comment
        /// </summary>
        /// <param name="comment"></param>
        public void AddComment(Comment comment)
        {
            CommentaryManager.AddOrUpdateComment(SourcePath, comment);
        }

        /// <summary>
        /// Delete comment
        /// </summary>
        /// <param name="commentId"></param>
        public void DeleteComment(Guid commentId)
        {
            CommentaryManager.DeleteComment(SourcePath, commentId);
        }
        #endregion

        /// <summary>
        /// Send notification about change
        /// </summary>
        /// <param name="changeType"></param>
        internal static void NotifyNumberOfAvailableResourcesChanged(ResourceChangeType changeType, IStudyResource affecteeObject)
        {
            // The list is cleared rather than edited, so the next FindAvailableCommentaries
            // rescans disk. This happens before the event is raised, so handlers that query again
            // get a fresh list.
            AvailableCommentaries.Clear();
            // and send notification
            if (AvailableResourcesChanged != null)
            {
                AvailableResourcesChanged(new ResourcesChangedEventArgs(changeType, affecteeObject));
            }
        }
    }


}
