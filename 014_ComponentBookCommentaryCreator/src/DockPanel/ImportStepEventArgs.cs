#region Using Directives

#endregion Using Directives

namespace Component.BookCommentary.Creator.DockPanel
{
/// <summary>
/// One progress report. BookCommentaryCreator sends "book, chapter" as the Message and always
/// passes IsError false.
/// </summary>
public class ImportStepEventArgs
    {
    #region Properties

    public string Message { get; private set; }

    /// <summary>
    /// The dialog ignores values above 100. BookCommentaryCreator keeps them below 100.
    /// </summary>
    public double ProgressPercentage { get; private set; }

    public bool IsError { get; private set; }
    #endregion Properties

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the ImportStepEventArgs class.
    /// </summary>
    public ImportStepEventArgs()
        {
        }

    /// <summary>
    /// Initializes a new instance of the ImportStepEventArgs class.
    /// </summary>
    public ImportStepEventArgs(string message, double progressPercentage, bool isError)
        {
        Message = message;
        ProgressPercentage = progressPercentage;
        IsError = isError;
        }

    #endregion Constructor
    }
}
