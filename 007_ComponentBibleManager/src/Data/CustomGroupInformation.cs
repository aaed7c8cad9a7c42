/*
 * Holds one named custom book layout: a tree of Group items that the explorer turns into folders
 * and books, plus an optional language filter. Only GroupName raises PropertyChanged. Replacing
 * LanguageFilter or BibleManagerGroups raises no event.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Component.BibleManager.DockPanel;

namespace Component.BibleManager.Data
{
    public class CustomGroupInformation : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // INotifyPropertyChanged Members

        private string _groupName;

        /// <summary>
        /// The explorer lists this layout in its menu only when this is empty or equals the current
        /// UI culture's two-letter ISO language name.
        /// </summary>
        public string LanguageFilter { get; set; }

        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;

                NotifyPropertyChanged("GroupName");
            }
        }

        public Collection<Group> BibleManagerGroups { get; set; }

        public CustomGroupInformation()
        {
            BibleManagerGroups = new Collection<Group>();
        }

        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
