/*
 * Exposes one shared Resources instance through LocalizedStrings for data binding; assigning the
 * property stores nothing and only raises PropertyChanged, so bindings read the same instance
 * again.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Component.BibleView.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {

        /// <summary>
        /// Static, so every CustomResources instance returns the same Resources object.
        /// </summary>
        private static Resources _strings = new Resources();

        #region INotifyPropertyChanged Members

        public Resources LocalizedStrings
        {
            get
            {
                return _strings;
            }
            set
            {
                this.OnPropertyChanged("LocalizedStrings");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
