using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Component.Bookmarks.Data
{
    /// <summary>
    /// A node of the bookmark tree: a group or a bookmark. The tree shows Name and binds Children
    /// on every node, so a bookmark has an empty Children. Name and Image raise PropertyChanged, so
    /// edits made in the dialogs show in the tree at once.
    /// </summary>
    public abstract class BookmarkBase : INotifyPropertyChanged
    {
        private string _name;
        private ImageSource _image;

        protected BookmarkBase(BookmarkNodeType nodeType)
        {
            NodeType = nodeType;
            Children = new ObservableCollection<BookmarkBase>();
        }

        /// <summary>
        /// Whether this node is a group or a bookmark.
        /// </summary>
        public BookmarkNodeType NodeType { get; private set; }

        /// <summary>
        /// The bookmarks of a group; always empty for a bookmark.
        /// </summary>
        public ObservableCollection<BookmarkBase> Children { get; private set; }

        /// <summary>
        /// The group name or the bookmark title.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The group image, or null.
        /// </summary>
        public ImageSource Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
