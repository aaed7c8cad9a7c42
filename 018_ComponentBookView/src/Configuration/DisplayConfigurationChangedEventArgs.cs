/*
 * Carries the saved display configuration to handlers of DisplayConfigurationChanged after the
 * configuration page stores a new copy.
 */
namespace Component.BookView.Configuration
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
