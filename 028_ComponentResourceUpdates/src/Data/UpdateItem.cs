using Bible.Common.Resource;
using System;
using System.ComponentModel;

namespace Component.ResourceUpdates.Data
{
    /// <summary>
    /// Obiekt reprezentuje zasób do pobrania
    /// </summary>
    public class UpdateItem : INotifyPropertyChanged
    {
        #region publiczne zmienne

        private bool _shouldUpdate;
        /// <summary>
        /// Pobierz i aktualizuj
        /// </summary>
        public bool ShouldUpdate
        {
            get { return _shouldUpdate; }
            set
            {
                _shouldUpdate = value;
                this.NotifyPropetyChanged("ShouldUpdate");
            }
        }

        private UpdateStatus _updateStatus;
        /// <summary>
        /// Status aktualizacji
        /// </summary>
        public UpdateStatus ItemUpdateStatus
        {
            get { return _updateStatus; }
            set
            {
                _updateStatus = value;
                // The notification uses the property name ItemUpdateStatus, not the field name.
                this.NotifyPropetyChanged("ItemUpdateStatus");
            }
        }

        /// <summary>
        /// Grupa do której należy zasób
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Taga ISO 639-2T określajca język
        /// </summary>
        public string Language { get; set; }

        public string LanguageName { get; set; }

        /// <summary>
        /// Krótki opis zasobu
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Wersja zasobu
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Wersja starego zasobu
        /// </summary>
        public Version OldVersion { get; set; }

        public string SourceLocation { get; set; }

        public string DestinationLocation { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Zawartość paczki
        /// File - plik 
        /// Archive - archiwum ZIP            
        /// </summary>
        public string PackageContent { get; set; }

        /// <summary>
        /// Typ akacji, jaką trzeba wykonać z paczką.
        /// NewFile - nowy plik
        /// OverwriteFile - nowa wersja pliku
        /// DeleteFile - usunięcie pliku
        /// UpdatePackage - paczka aktualizaji - nowe wersje istniejących i nowe zasoby
        /// NewPackage - nowa paczka zasobów
        /// Unknown - nieznana paczka, obsłużenie przez Provider'a
        /// </summary>
        public string Action { get; set; }

        public IResourceHandler InstallationHandler { get; set; }

        private DateTime? _updatedDate;
        /// <summary>
        /// Data stworzenia/aktualizacji zasobu
        /// </summary>
        public DateTime? UpdatedDate
        {
            get { return _updatedDate; }
            set
            {
                _updatedDate = value;
                this.NotifyPropetyChanged("UpdatedDate");
            }
        }
        /// <summary>
        /// Grafika
        /// </summary>
        public string ItemImage { get; set; }

        private bool _alreadyUpdated;
        /// <summary>
        /// Czy aktualizacja została już przeprowadzona
        /// </summary>
        public bool AlreadyUpdated
        {
            get { return _alreadyUpdated; }
            set
            {
                _alreadyUpdated = value;
                this.NotifyPropetyChanged("AlreadyUpdated");
            }
        }

        /// <summary>
        /// The property name keeps this exact spelling. Bindings and the notification string below
        /// must both use it.
        /// </summary>
        private int _donwloadProgress;
        /// <summary>
        /// Postęp pobierania
        /// </summary>
        public int DonwloadProgress
        {
            get { return _donwloadProgress; }
            set
            {
                _donwloadProgress = value;
                // The string must match the property name exactly, or bound views will not
                // refresh.
                this.NotifyPropetyChanged("DonwloadProgress");
            }
        }

        #endregion


        #region inicjalizacja

        public UpdateItem()
            : base()
        {
            // This raises PropertyChanged, but no handler can be attached during construction, so
            // it only sets the starting value of zero explicitly.
            this.DonwloadProgress = 0;
        }

        #endregion

        #region INotifyPropetyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the properties that call this raise PropertyChanged. The plain auto-properties do
        /// not, so a bound view will not see later changes to them.
        /// </summary>
        private void NotifyPropetyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
