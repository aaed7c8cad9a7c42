/*
 * Holds one serializable file entry, adding a location and a description to BaseFileItem; the
 * constructor leaves both null.
 */
using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Source File
    /// </summary>
    [Serializable]
    public class SourceFile:BaseFileItem
    {
        public string FileLocation
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        public SourceFile()
        {
        }
    }
}
