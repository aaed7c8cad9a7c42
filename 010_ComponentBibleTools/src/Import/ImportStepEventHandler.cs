namespace Component.BibleTools.Import
{
    /// <summary>
    /// Signature for ImportStep, which is raised repeatedly while a file imports.
    /// </summary>
    public delegate void ImportStepEventHandler(object sender, ImportStepEventArgs e);
}
