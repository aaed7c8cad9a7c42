/*
 * Event data carrying one DisplayConfiguration, which the module proxy's handler saves and applies
 * to the current document.
 */
namespace Component.ImageViewer.Configuration
{
    class DisplayConfigurationChangedEventArgs
    {
        public DisplayConfiguration Configuraiton { get; private set; }
        public DisplayConfigurationChangedEventArgs(DisplayConfiguration configuraiton)
        {
            Configuraiton = configuraiton;
        }
    }
}
