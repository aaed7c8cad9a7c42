using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Item Type
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Folder
        /// </summary>
        Folder,

        /// <summary>
        /// Film
        /// </summary>
        Film,

        /// <summary>
        /// Music
        /// </summary>
        Music,

        /// <summary>
        /// SoundTrack
        /// </summary>
        SoundTrack
    }
}
