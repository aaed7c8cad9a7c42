using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Component.WelcomeView
{
    /// This is the viewmodel implementation for the viewmodel associated with the informationview.xaml UserControl.  
    /// There is a one to one correspondence between view models in this project and xaml UserControl views.
    /// 
    /// This implementation uses the MVVM design pattern (search for MVVM on internet or wikipedia for details)
    ///
    /// The InformationViewModel binds directly to a UI view counter-part called InformationView which extends 
    /// the UserControl class.  The MVVM design pattern binds all dependent UI elements to this view model with WPF
    /// dependency property calling the View Model INotifyPropertyChanged interface implementation method to 
    /// communicate element value changes between the view model and the UI view.
   public class InformationViewModel : ViewModelBase
    {
        #region private fields

        /// <summary>
        /// The main command pool.
        /// </summary>
        private CommandMap _commandmap;

        /// <summary>
        /// For practice command pattern implementation
        /// </summary>
        private Action _myaction;

        /// <summary>
        /// Handle generated when posting periodic counter reset message in scheduling thread
        /// </summary>
        private int timeouthandle;

        /// <summary>
        /// Dispatching thread primitive from the main shell thread
        /// </summary>
        private Dispatcher _dispatch;

        #endregion

        #region public methods

        /// <summary>
        /// Sets nothing, so the command map, action and dispatcher stay null and the timeout handle
        /// stays zero. InformationView creates one instance per view and sets it as that view's
        /// data context. It calls ActivateComponent on Loaded and DegenerateComponent on Unloaded.
        /// </summary>
        public InformationViewModel()
        {

        }

        #endregion

    }
}
