using System;
using System.Collections.Generic;
using System.Linq;

namespace Component.Bookmarks.Data
{
    /// <summary>
    /// Contains the data for each single Bookmark
    /// </summary>
    public class Bookmark : BookmarkBase
    {
        #region Properties

        /// <summary>
        /// Get- and Setter for the Parentobject
        /// </summary>
        public BookmarkGroup Parent
        {
            get;
            set;
        }

        /// <summary>
        /// The unique id of the bookmark
        /// </summary>
        public Guid BookmarkId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the type of the bookmark
        /// </summary>
        public BookmarkType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the location of the bookmark
        /// </summary>
        public string Location
        {
            get;
            set;
        }

        /// <summary>
        /// The optional text comment of the bookmark
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        public Bookmark()
            : base(BookmarkNodeType.Bookmark)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Removes this bookmark from the bookmarks collection
        /// </summary>
        internal void RemoveBookamrk()
        {
            // Remove from database
            BookmarksManager.RemoveBookmark(this.BookmarkId);
            // The database row is removed first; Parent must be set, or this line throws after the
            // row is already gone.
            this.Parent.Children.Remove(this);
        }

        /// <summary>
        /// Updates the bookmark information in the database
        /// </summary>
        internal void Update()
        {
            // The same call serves new and existing bookmarks, keyed by BookmarkId.
            BookmarksManager.CreateOrUpdateBookmark(this);
        }

        #endregion Methods
    }
}
