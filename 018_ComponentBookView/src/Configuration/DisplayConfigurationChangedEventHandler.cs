namespace Component.BookView.Configuration
{
    /// <summary>
    /// Raised by BookViewConfig with the configuration just saved.
    /// </summary>
    internal delegate void DisplayConfigurationChangedEventHandler(object sender, DisplayConfigurationChangedEventArgs e);
}
