using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Open File describes the location of the media file the user selected prior to play.
    /// </summary>
    public class OpenFileEventArgs : EventArgs
    {
        /// <summary>
        /// The location of the multimedia file the user has chosen
        /// </summary>
        public readonly string FileName;

        /// <summary>
        /// Constructor for OpenFileEventArgs
        /// </summary>
        /// <param name="filename">File Name</param>
        public OpenFileEventArgs(string filename)
        {
            // The path is stored exactly as given, with no check for null, empty or missing files.
            // FileName is readonly, so handlers all see the same value once the event is raised.
            FileName = filename;
        }
    }

    /// <summary>
    /// PlayFileEventArgs is used when the user has chosen the Play action
    /// </summary>
    public class PlayFileEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for PlayFileEventArgs
        /// </summary>
        public PlayFileEventArgs()
        {
        }
    }

    /// <summary>
    /// PauseFileEventArgs is used when the user has chosen the Pause action
    /// </summary>
    public class PauseFileEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for PauseFileEventArgs
        /// </summary>
        public PauseFileEventArgs()
        {
        }
    }

    /// <summary>
    /// StopFileEventArgs is used when the user has chosen the Stop action
    /// </summary>
    public class StopFileEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for StopFileEventArgs
        /// </summary>
        public StopFileEventArgs()
        {
        }
    }

    /// <summary>
    /// CloseFileEventArgs is used when the user has chosen to close the media player
    /// </summary>
    public class CloseFileEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for CloseFileEventArgs
        /// </summary>
        public CloseFileEventArgs()
        {
        }
    }

    /// <summary>
    /// ErrorEventArgs is used when there was an error within the player
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Error Number
        /// </summary>
        public readonly long ErrNum;

        /// <summary>
        /// Constructor for ErrorEventArgs
        /// </summary>
        /// <param name="Err">Error Number</param>
        public ErrorEventArgs(long Err)
        {
            // The number is passed through unchanged and cannot be altered afterwards because the
            // field is readonly. Its meaning comes from whoever raises the event, since no codes
            // are defined here.
            ErrNum = Err;
        }
    }
}
