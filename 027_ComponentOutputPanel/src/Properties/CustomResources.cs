/*
 * Resources subclass that exposes one shared Resources instance through LocalizedStrings and
 * raises PropertyChanged when that property is set.
 */
using System.ComponentModel;

namespace Component.OutputPanel.Properties
{
    public class CustomResources : global::Component.OutputPanel.Properties.Resources, INotifyPropertyChanged
    {
        private static Resources _strings = new Resources();

        public Resources LocalizedStrings
        {
            get
            {
                return _strings;
            }
            // The setter ignores the value and only raises the change notice, so bindings reread
            // the same shared instance.
            set
            {
                OnPropertyChanged("LocalizedStrings");
            }
        }

        public CustomResources()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
