namespace Component.Images.Objects
{
    /// <summary>
    /// The item type
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// The folder, first one so by default the directories are on top
        /// </summary>
        Folder,

        /// <summary>
        /// The drawing sheet
        /// </summary>
        Drawing,

        /// <summary>
        /// The picture sheet
        /// </summary>
        Picture,

        /// <summary>
        /// A map
        /// </summary>
        Map
    }
}
