/*
 * Pairs a location string with a collection of BaseFileItem entries and a flag telling whether the
 * entry came from configuration.
 */
using System.Collections.ObjectModel;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Local Files
    /// </summary>
    internal class SourceFileLocation
    {
        public bool LoadedFromConfiguration
        {
            get; set;
        }

        public string Location
        {
            get; set;
        }

        public Collection<BaseFileItem> LocalMultimediaGroups
        {
            get; set;
        }

        public SourceFileLocation()
        {
            LoadedFromConfiguration = false;
            // The collection starts empty, so items can be added at once, though the public setter
            // can still replace it.
            LocalMultimediaGroups = new Collection<BaseFileItem>();
        }
    }
}
