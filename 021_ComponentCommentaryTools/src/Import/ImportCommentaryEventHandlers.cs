namespace Component.CommentaryTools.Import
{
    /// <summary>
    /// Import step event handler
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">Import step event arguments</param>
    public delegate void ImportStepEventHandler(object sender, ImportStepEventArgs e);

    /// <summary>
    /// Import finished event handler
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">Import finished event arguments</param>
    public delegate void ImportFinishedEventHandler(object sender, ImportFinishedEventArgs e);   
}
