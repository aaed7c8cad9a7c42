using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Component.Bookmarks.Data;
using Microsoft.Win32;

namespace Component.Bookmarks.Controls
{
    /// <summary>
    /// Interaction logic for EditBookmarkGroup.xaml
    /// </summary>
    public partial class EditBookmarkGroup : Window
    {
        #region Properties

        /// <summary>
        /// Get- and setter for the bookmarkgroup
        /// </summary>
        public BookmarkGroup BookmarkGroup
        {
            get;
            set;
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        public EditBookmarkGroup()
        {
            InitializeComponent();
            this.Title = Bookmarks.Properties.Resources.TitleBookmarkGroup;
            this.Loaded += new RoutedEventHandler(EditBookmark_Loaded);
        }

        /// <summary>
        /// Eventhandler: Edit_Bookmark_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditBookmark_Loaded(object sender, RoutedEventArgs e)
        {
            // With no group set the fields stay empty and OK creates a new group.
            if (this.BookmarkGroup != null)
            {
                _txtName.Text = this.BookmarkGroup.Name;
                if (this.BookmarkGroup.Image != null)
                {
                    // The preview gets a clone so the dialog never shares the group's image
                    // object.
                    _imagePreview.Source = this.BookmarkGroup.Image.Clone();
                }
            }        
        }

        #endregion Constructor

        #region Eventhandlers

        /// <summary>
        /// Click-eventhandler: CreateBookmark
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnCreateBookmark_Click(object sender, RoutedEventArgs e)
        {
            if (this.BookmarkGroup == null)
            {
                this.BookmarkGroup = new BookmarkGroup();
            }
            this.BookmarkGroup.Name = _txtName.Text;
            // The path box is read-only and only filled by the file picker, so an empty box means
            // the image is left unchanged.
            if (!String.IsNullOrEmpty(_txtImagePath.Text))
            {
                // copyLocal is true, so the chosen file is shrunk and copied into the local
                // settings folder rather than referenced where it is.
                this.BookmarkGroup.CreateBookmarkImage(this._txtImagePath.Text, true);
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Click-Eventhandler for the Button select image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            // Let the user select an image and set this as the image
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = Bookmarks.Properties.Resources.SelectImageForBookmarkFilter;
            ofd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (ofd.ShowDialog() == true)
            {
                _txtImagePath.Text = ofd.FileName;
                // The preview shows the original file; the 16 by 16 copy is only made when OK is
                // pressed.
                _imagePreview.Source = new BitmapImage(new Uri(ofd.FileName));
            }
        }

        #endregion Eventhandlers
    }
}
