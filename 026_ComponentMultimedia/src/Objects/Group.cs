namespace Component.Multimedia.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Group item (for example folder, category, etc)
    /// </summary>
    [Serializable]
    public class Group : BaseFileItem
    {
        /// <summary>
        /// Flag that determines whether the item is expanded
        /// </summary>
        private bool _isExpanded;

        /// <summary>
        /// Gets or sets the child groups.
        /// </summary>
        /// <value>The child groups.</value>
        public Collection<BaseFileItem> ChildGroups { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }

            set
            {
                // Check and fire the property changed event
                if (value != this._isExpanded)
                {
                    // Notifies only on a real change. As an XML attribute, the value is saved with
                    // the layout.
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Gets the read only sorted child items.
        /// </summary>
        /// <value>The read only sorted child items.</value>
        [XmlIgnore]
        public IEnumerable<BaseFileItem> ReadOnlySortedChildItems
        {
            get
            {
                // Folder is the first ItemType value, so folders sort above files. This list is
                // computed from ChildGroups and is not serialized.
                return this.ChildGroups.OrderBy(i => i.ItemType).AsParallel();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Group"/> class.
        /// </summary>
        public Group()
        {
            // Initialize the collections
            this.ChildGroups = new Collection<BaseFileItem>();
        }
    }
}
