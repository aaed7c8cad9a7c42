namespace Component.Images.Objects
{
    using System;

    /// <summary>
    /// Media source file definition
    /// </summary>
    [Serializable]
    public class SourceFile : BaseFileItem
    {
        /// <summary>
        /// Gets or sets the file location.
        /// </summary>
        /// <value>The file location.</value>
        public string FileLocation { get; set; }

        /// <summary>
        /// Gets or sets the media description.
        /// </summary>
        /// <value>The media description.</value>
        public string Description { get; set; }
    }
}
