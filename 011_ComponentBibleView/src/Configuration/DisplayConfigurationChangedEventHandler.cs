using Component.BibleView.Properties;

namespace Component.BibleView.Configuration
{
    /// <summary>
    /// Occurs when a change is applied to a display configuration, e.g. one of the colour of the background.
    /// </summary>
    /// <param name="sender">Instance of TextStylisation</param>
    /// <param name="e">Old/New colour and text's ID it refers to.</param>
    internal delegate void DisplayConfigurationChangedEventHandler(object sender, DisplayConfigurationChangedEventArgs e);
}
