using System.Windows;
using System.Windows.Controls;

namespace Component.WelcomeView
{
    /// This is the code-behind implementation for the informationview.xaml UserControl
    /// It's an example of how to do the necessary initialization and setup a very simple
    /// UI with a TextBlock.
    public partial class InformationView : UserControl
    {
        // 1) Define a variable to hold a reference to viewmodel associated with the WelcomeView UserControl
        private Component.WelcomeView.InformationViewModel informationviewmodel;

        /// <summary>
        /// The data context is set here, before the view is loaded, so bindings resolve against
        /// this view model from the start.
        /// </summary>
        public InformationView()
        {
            // 2) initialize screen for display
            InitializeComponent();

            // 3) instantiate the view model
            informationviewmodel = new InformationViewModel();
            
            // 4) set the form data context to this viewmodel
            this.DataContext = informationviewmodel;

            // WPF can raise Loaded and Unloaded more than once, for example when the control is
            // removed and re-added to the tree.
            this.Loaded += new RoutedEventHandler(InformationView_Loaded);
            this.Unloaded += new RoutedEventHandler(InformationView_Unloaded);
        }

        void InformationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Activation waits for Loaded so the view is already part of the visual tree.
            informationviewmodel.ActivateComponent();
        }

        void InformationView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each Unloaded pairs with an earlier Loaded, so the view model may be activated and
            // released repeatedly.
            informationviewmodel.DegenerateComponent();
        }

    }
}
