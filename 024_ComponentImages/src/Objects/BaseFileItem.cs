using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Component.Images.Objects
{
    /// <summary>
    /// Describes the media item type
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SourceFile))]
    [XmlInclude(typeof(Group))]
    public class BaseFileItem : INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// The value that states if this extended text header is selected
        /// </summary>
        private bool _isSelected;

        #endregion Variables

        #region Properties

        /// <summary>
        /// The name of this item
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Defines the item type
        /// </summary>
        [XmlAttribute]
        public ItemType ItemType { get; set; }

        /// <summary>
        /// The value that states if this item is selected
        /// </summary>
        [XmlAttribute]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The event is raised only on a real change, so setting the same value again
                // raises nothing.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    // The name must match the property name exactly, or bindings will not refresh.
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        #endregion Properties

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The PropertyChanged event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All properties call this method after a property is changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

    }
}
