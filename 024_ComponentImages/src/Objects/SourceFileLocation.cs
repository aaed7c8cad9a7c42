namespace Component.Images.Objects
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Source file location
    /// </summary>
    internal class SourceFileLocation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SourceFileLocation" /> class.
        /// </summary>
        public SourceFileLocation()
        {
            // Default
            this.LoadedFromConfiguration = false;

            // Create the collections
            this.LocalImagesGroups = new Collection<BaseFileItem>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [loaded from configuration].
        /// </summary>
        /// <value><c>true</c> if [loaded from configuration]; otherwise, <c>false</c>.</value>
        public bool LoadedFromConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>The location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the local images groups.
        /// </summary>
        /// <value>The local images groups.</value>
        public Collection<BaseFileItem> LocalImagesGroups { get; set; }
    }
}
