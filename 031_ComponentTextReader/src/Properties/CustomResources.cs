/*
 * Exposes one shared Resources instance through a property that raises change notifications, so
 * bound views can be told to re-read localized strings. Handlers live in a delegate field updated
 * without locks.
 */
using System.ComponentModel;
using System.Threading;

namespace Component.TextReader.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler eventHandler =
                    _propertyChanged;
                PropertyChangedEventHandler obj;
                // Combines the handler into the last-seen list and swaps it in only if no other
                // thread changed the field meanwhile; otherwise it retries with the newer value.
                do
                {
                    obj = eventHandler;
                    PropertyChangedEventHandler handler2 = (PropertyChangedEventHandler)System.Delegate.Combine((System.Delegate)obj, (System.Delegate)value);
                    eventHandler = Interlocked.CompareExchange(ref _propertyChanged, handler2, obj);
                } while (eventHandler != obj);
            }
            remove
            {
                PropertyChangedEventHandler eventHandler =
                    _propertyChanged;
                PropertyChangedEventHandler obj;
                // Same compare-and-swap retry as add, but removing the handler.
                do
                {
                    obj = eventHandler;
                    PropertyChangedEventHandler handler2 = (PropertyChangedEventHandler)System.Delegate.Remove((System.Delegate)obj, (System.Delegate)value);
                    eventHandler = Interlocked.CompareExchange(ref _propertyChanged, handler2, obj);
                } while (eventHandler != obj);
            }
        }
        /// <summary>
        /// Static, so every CustomResources instance returns the same object.
        /// </summary>
        private static Resources _strings = new Resources();

        public Resources LocalizedStrings
        {
            get { return _strings; }
            // The assigned value is not stored; setting only notifies listeners.
            set { OnPropertyChanged("LocalizedStrings"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
