/*
 * Exposes one shared Resources object through a bindable property and raises PropertyChanged so
 * bound views can read it again.
 */
using System.ComponentModel;

namespace Component.WelcomeView.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every CustomResources instance returns the same Resources object.
        /// </summary>
        private static Resources _strings = new Resources();

        public CustomResources()
        {
        }

        public Resources LocalizedStrings
        {
            get { return _strings; }
            set { OnPropertyChanged("LocalizedStrings"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same handler list if a
            // subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
