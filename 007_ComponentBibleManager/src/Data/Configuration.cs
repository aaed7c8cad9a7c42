/*
 * Serializable settings root holding the explorer settings and the codes of the selected bibles;
 * the constructor fills both, so a new instance has neither null.
 */
using System;

namespace Component.BibleManager.Data
{
    [Serializable]
    public class Configuration
    {
        public ExplorerConfiguration ExplorerConfiguration { get; set; }

        public System.Collections.ObjectModel.Collection<string> SelectedBibles { get; set; } 

        public Configuration()
        {
            ExplorerConfiguration = new ExplorerConfiguration();
            SelectedBibles = new System.Collections.ObjectModel.Collection<string>(); 
        }
    }
}
