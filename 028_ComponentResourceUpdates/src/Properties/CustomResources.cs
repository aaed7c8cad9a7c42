using System.ComponentModel;

namespace Component.ResourceUpdates.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        // Static object to provide global property access for "Strings"
        private static Resources _strings = new Resources();

        // Declaration of PropertyChanged member to allow for binding of property and refresh on change event
        public event PropertyChangedEventHandler PropertyChanged;

        // Declaration of LocalizedStrings property for binding to a current instance of Strings object.
        public Resources LocalizedStrings
        {
            get { return _strings; }
            // Any assigned value is discarded; setting only raises PropertyChanged so bindings
            // re-read the strings in the current culture.
            set { OnPropertyChanged("LocalizedStrings"); }
        }

        // method to receive notification of localization event to call and refresh methods when triggered
        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps an unsubscribe between the check and the call from nulling the
            // handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
