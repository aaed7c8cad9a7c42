/*
 * Holds the explorer's custom layouts and the name of the grouping to show. The explorer writes
 * GroupNameToShow whenever a grouping's menu item gets checked.
 */
using System.Collections.ObjectModel;

namespace Component.BibleManager.Data
{
    [System.Serializable]
    public class ExplorerConfiguration
    {
        /// <summary>
        /// These values match the explorer's own menu tags for the built-in flat view and the
        /// testament grouping.
        /// </summary>
        public const string NOGROUPS = "NOGROUPS";
        public const string DEFAULTGROUPS = "DEFAULTGROUPS";

        public ObservableCollection<CustomGroupInformation> BibleManagerGroups { get; set; }
        public string GroupNameToShow { get; set; }

        public ExplorerConfiguration()
        {
            BibleManagerGroups = new ObservableCollection<CustomGroupInformation>();
        }
    }
}
