using System;
using System.Collections.ObjectModel;

namespace Component.ResourceUpdates.Data
{
    /// <summary>
    /// Konfiguracja
    /// </summary>
    public class UpdatesConfiguration
    {
        /// <summary>
        /// Adres ze stroną aktualizacyjną
        /// </summary>
        public string UpdateProviderLocation { get; set; }
        /// <summary>
        /// Lista zainstalowanych aktualizacji
        /// </summary>
        public Collection<InstalledUpdaate> InstalledUpdates { get; set; }
        /// <summary>
        /// Konstruktor
        /// </summary>
        public UpdatesConfiguration(): base()
        {
            // The collection is never null after construction, so callers can add to it without a
            // check.
            this.InstalledUpdates = new Collection<InstalledUpdaate>();
        }
    }

    /// <summary>
    /// Obiekt reprezentujący wykonaną aktualizację
    /// </summary>
    public class InstalledUpdaate
    {
        /// <summary>
        /// Nazwa komponentu, rozradzielana po "."
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Wersja komponentu
        /// </summary>
        public Version UpdatedVersion { get; set; }
        /// <summary>
        /// Data aktualizacji
        /// </summary>
        public DateTime UpdatedDate { get; set; }
        /// <summary>
        /// Pobierz/Wstaw wersję jako string
        /// </summary>
        public string StringConvertedVersion 
        {
            get
            {
                // Produces only as many components as the stored version has, so "1.2" stays
                // "1.2".
                return UpdatedVersion.ToString();
            }
            set
            {
                // Lets the version travel as text. The Version constructor throws when the text is
                // not in major.minor[.build[.revision]] form.
                UpdatedVersion = new Version(value);
            }
        }

        public InstalledUpdaate():base()
        {
            // Defaults to the local time of construction. The one-month threshold in
            // ReadUpdateModuleConfiguration also uses local time.
            UpdatedDate = DateTime.Now;
        }
    }
}
