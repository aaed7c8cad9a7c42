using System.ComponentModel;

namespace Component.WelcomeView
{
    /// <summary>
    /// Base of the view models: the INotifyPropertyChanged implementation the views bind to, and
    /// the calls a view makes when it is loaded (ActivateComponent) and unloaded
    /// (DegenerateComponent). Both do nothing unless a view model overrides them.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void ActivateComponent()
        {
        }

        public virtual void DegenerateComponent()
        {
        }
    }
}
