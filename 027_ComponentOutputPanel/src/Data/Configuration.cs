/*
 * Serializable holder for a collection of SelectedBibles strings.
 */
using System;
using System.Collections.ObjectModel;

namespace Component.OutputPanel.Data
{
    [Serializable]
    public class Configuration
    {
        private Collection<string> _selectedBibles;

        public Collection<string> SelectedBibles
        {
            get { return _selectedBibles; }
            set { _selectedBibles = value; }
        }

        public Configuration()
        {
            // Created empty so readers get no entries instead of null, though the setter can still
            // store null.
            _selectedBibles = new Collection<string>();
        }
    }
}
