namespace Component.BibleTools.Import
{
    /// <summary>
    /// Signature for ImportFinished; e.IsError tells a failure from a success.
    /// </summary>
    public delegate void ImportFinishedEventHandler(object sender, ImportFinishedEventArgs e);
}
