namespace Component.WelcomeView
{
    /// <summary>
    /// The pool of commands a view model offers to its view. The information view model holds
    /// one and offers no command yet.
    /// </summary>
    public class CommandMap
    {
    }
}
