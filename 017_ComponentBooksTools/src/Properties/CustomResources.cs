using System.ComponentModel;

namespace Component.BooksTools.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        /// <summary>
        /// This field is static, so every CustomResources instance exposes the same Resources
        /// object.
        /// </summary>
        private static Resources _strings = new Resources();

        /// <summary>
        /// Property which contains all our strings
        /// </summary>
        public Resources LocalizedStrings
        {
            //Use the private variable defined above
            get { return _strings; }

            //The setter only raises the change notification,
            //but it eliminates an error in the xaml parser
            set
            {
                // The assigned value is discarded. Any assignment only makes bindings re-read the
                // strings.
                OnPropertyChanged("LocalizedStrings");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
