/*
 * Exposes one shared static Resources instance as a bindable property; assigning LocalizedStrings
 * stores nothing and only raises PropertyChanged, so bound targets re-read the same shared
 * instance.
 */
using System.ComponentModel;

namespace Component.UserComments.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        #region properties
        private static Resources _strings = new Resources();
        public Resources LocalizedStrings
        {
            get { return _strings; }
            set { OnPropertyChanged("LocalizedStrings"); }
        }
        #endregion
        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
