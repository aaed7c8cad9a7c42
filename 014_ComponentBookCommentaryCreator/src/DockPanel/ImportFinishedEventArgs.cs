#region Using Directives

#endregion Using Directives

namespace Component.BookCommentary.Creator.DockPanel
    {
    /// <summary>
    /// Outcome of a run. BookCommentaryCreator passes a null Message with IsError false on success.
    /// On failure it passes "Import failed, " plus the exception text, with IsError true.
    /// </summary>
    public class ImportFinishedEventArgs
        {
        #region Properties
        /// <summary>
        /// Null when built with the parameterless constructor.
        /// </summary>
        public string Message { get; private set; }

        public bool IsError { get; private set; }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ImportFinishedEventArgs class.
        /// </summary>
        public ImportFinishedEventArgs()
            {
            }

        /// <summary>
        /// Initializes a new instance of the ImportFinishedEventArgs class.
        /// </summary>
        public ImportFinishedEventArgs(string message, bool isError)
            {
            Message = message;
            IsError = isError;
            }

        #endregion Constructor
        }
    }
