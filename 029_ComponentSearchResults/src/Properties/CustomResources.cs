/*
 * Exposes one shared Resources object through LocalizedStrings and raises PropertyChanged so data
 * bindings can re-read it.
 */
using System.ComponentModel;

namespace Component.SearchResults.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every CustomResources instance hands out the same object.
        /// </summary>
        private static Resources _strings = new Resources();
        public Resources LocalizedStrings
        {
            get
            {
                return _strings;
            }
            set
            {
                // Assigning only raises a change notification; listeners then re-read the getter,
                // which returns the shared instance.
                OnPropertyChanged("LocalizedStrings");
            }
        }

        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event 
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) 
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
