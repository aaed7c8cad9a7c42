using System.Collections.ObjectModel;
using Source.BibleBookNamesData.Data;

namespace Source.BibleBookNamesData
{
    public class BookNameVersions
    {
        private bool _isSaving;

        /// <summary>
        /// Static, so every instance shares one cache, and clearing it after a save affects all of
        /// them.
        /// </summary>
        private static Collection<NameVersionList> _nameVersions;

        public Collection<NameVersionList> NameVersions
        {
            get
            {
                // Normally, the _nameVersions field will be null, which means that the version info needs to be read
                // from the source. After saving, the field is intentionally cleared to avoid memory caching, so that it 
                // will be read from the source at next use.
                // 
                // While saving, the value should not be auto-loaded; for that reason there is a check for _isSaving
                // before auto loading.
                if (_nameVersions == null && !_isSaving) { _nameVersions = BookNamesManager.ReadBookNames(); }
                return _nameVersions;
            }
        }

        /// <summary>
        /// _isSaving is set so NameVersions is not auto-loaded while saving; the finally resets it
        /// even if the save throws.
        /// </summary>
        public void SaveSaveBookNameVersions()
        {
            _isSaving = true;
            try 
            {
                BookNamesManager.SaveBookNames(this);
                _nameVersions = null; //Force a refresh from the data, since there may have been corrections.
            }
            finally
            {
                _isSaving = false;
            }
        }
    }
}
