using System.ComponentModel;

namespace BibleWPF.Properties
{   
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        private static Resources _strings = new Resources();

        public Resources LocalizedStrings
        {
            get { return _strings; }
            set { OnPropertyChanged("LocalizedStrings"); }
        }

        public CustomResources() { }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
