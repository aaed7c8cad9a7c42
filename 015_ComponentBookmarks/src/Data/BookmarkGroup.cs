using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bible.Common;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;

namespace Component.Bookmarks.Data
{
    /// <summary>
    /// A group for grouping the bookmarks
    /// </summary>
    public class BookmarkGroup : BookmarkBase
    {
        #region Constants

        /// <summary>
        /// Images live under the user's local settings folder in Bookmarks/Images; ImageLocation
        /// holds only the file name within it.
        /// </summary>
        internal const string BOOKMARKSFOLDER = "Bookmarks";
        internal const string BOOKMARKSIMAGESFOLDER = "Images";

        #endregion Constants

        #region Properties

        /// <summary>
        /// Gets- and sets the unique id of the group
        /// </summary>
        public Guid GroupId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the unique id of the parent group
        /// </summary>
        public Nullable<Guid> ParentGroupId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the image location
        /// </summary>
        public string ImageLocation
        {
            get;
            private set;
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// STandard constructor
        /// </summary>
        public BookmarkGroup()
            :base(BookmarkNodeType.Group)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Gets all the bookmark groups
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<BookmarkGroup> GetBookmarkGroups()
        {            
            return BookmarksManager.GetBookmarkGroups();
        }

        /// <summary>
        /// Saves the bookmark group into the database
        /// </summary>
        public void CreateBookmarkGroup()
        {
            BookmarksManager.CreateBookmarkGroup(this);
        }

        /// <summary>
        /// Sets the image of the group, optionally storing a resized copy in the local settings folder
        /// </summary>
        public void CreateBookmarkImage(string path, bool copyLocal)
        {
            // Any failure is swallowed, so the group can be left with its old image, no image, or
            // a new ImageLocation whose file could not be read.
            try
            {
                // A null or empty path clears both the image and its stored file name.
                if (!String.IsNullOrEmpty(path))
                {
                    if (copyLocal)
                    {
                        // Create new path
                        string newPath = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), Component.Bookmarks.Data.BookmarkGroup.BOOKMARKSFOLDER, Component.Bookmarks.Data.BookmarkGroup.BOOKMARKSIMAGESFOLDER, Path.GetRandomFileName().Replace(".", "") + ".png");
                        // If the source file is missing, nothing is written, but newPath is still
                        // used below and the image load then fails.
                        if (File.Exists(path))
                        {
                            // The images folder may not exist yet; CreateDirectory does nothing if
                            // it does.
                            Directory.CreateDirectory(Path.GetDirectoryName(newPath));
                            ResizeAndSaveImage(path, newPath);
                        }

                        
                        // If this is a change from a image - remove it
                        if (!String.IsNullOrEmpty(this.ImageLocation))
                        {                                                        
                            // The image is dropped before its file is deleted; a failed delete is
                            // ignored and leaves the old file on disk.
                            this.Image = null;
                            string oldPath = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), Component.Bookmarks.Data.BookmarkGroup.BOOKMARKSFOLDER, Component.Bookmarks.Data.BookmarkGroup.BOOKMARKSIMAGESFOLDER, this.ImageLocation);
                            try
                            {
                                File.Delete(oldPath);
                            }
                            catch 
                            { }
                        }
                        // From here path points at the local copy, so only its file name is
                        // stored.
                        path = newPath;
                    }
                    // Only the file name is kept, and the full path is rebuilt from the images
                    // folder; with copyLocal false the file must already lie in that folder.
                    this.ImageLocation = System.IO.Path.GetFileName(path);
                    string finalFilePath = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), Component.Bookmarks.Data.BookmarkGroup.BOOKMARKSFOLDER, Component.Bookmarks.Data.BookmarkGroup.BOOKMARKSIMAGESFOLDER, this.ImageLocation);                    
                    this.Image = new BitmapImage(new Uri(finalFilePath));
                }
                else
                {
                    this.Image = null;
                    this.ImageLocation = null;
                }
            }
            catch
            {                
            }
        }

        private void ResizeAndSaveImage(string originalFile, string newFile)
        {
            // Every stored image is 16 by 16, matching the preview size in the group dialog;
            // aspect ratio is not kept, so a 64 by 32 source is squeezed to 16 by 16.
            int width = 16;
            int height = 16;
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(originalFile))
            using (Bitmap resizedDstBmp = new Bitmap(width, height))
            {
                // Resize the image with high quality settings
                using (Graphics gfx = Graphics.FromImage(resizedDstBmp))
                {
                    gfx.SmoothingMode = SmoothingMode.AntiAlias;
                    gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gfx.DrawImage(image, 0, 0, resizedDstBmp.Width, resizedDstBmp.Height);
                }
                // Always written as PNG, matching the ".png" name given to the new path.
                resizedDstBmp.Save(newFile, ImageFormat.Png);
            }   
        }

        /// <summary>
        /// Removes this bookmark group from the database
        /// </summary>
        internal void RemoveBookamrkGroup()
        {
            // Remove from database
            BookmarksManager.RemoveBookamrkGroup(this.GroupId);
        }

        /// <summary>
        /// Update the bookmarkgroup
        /// </summary>
        internal void UpdateBookmarkGroup()
        {
            BookmarksManager.UpdateBookmarkGroup(this);
        }

        /// <summary>
        /// Removes a bookmark from the current group
        /// </summary>
        /// <param name="bookmark">The bookmark to be removed</param>
        internal void RemoveBookamrk(Bookmark bookmark)
        {
            // Remove from database
            BookmarksManager.RemoveBookmark(bookmark.BookmarkId);
            // The bookmark is removed from the database before it leaves Children.
            this.Children.Remove(bookmark);
        }

        /// <summary>
        /// Edits the bookmark
        /// </summary>
        /// <param name="bookmark"></param>
        internal static void UpdateBookmark(Bookmark bookmark)
        {
            BookmarksManager.CreateOrUpdateBookmark(bookmark);
        }

        /// <summary>
        /// Creates a new bookmark
        /// </summary>
        /// <param name="bookmark"></param>
        internal void CreateNewBookmark(Bookmark bookmark)
        {
            // Parent is set before saving so the bookmark is linked to this group when stored; it
            // is not added to Children here.
            bookmark.Parent = this;
            BookmarksManager.CreateOrUpdateBookmark(bookmark);
        }

        #endregion Methods
    }
}
