namespace Bible.Module.Common.Plugin.Commands
{
  using System;
  using System.Collections.ObjectModel;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Specialized toolbar item that contains as well the ability to synchronize between two controls: normally a ToolBar and a button.
  /// </summary>
  public class CommandToolItem
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandToolItem"/> class.
    /// </summary>
    public CommandToolItem()
    {
      // Starts empty, so IsEnabled throws until AddControl has been called at least once.
      this.ToolControl = new Collection<Control>();
    }

    /// <summary>
    /// Gets or sets a value indicating whether control is enabled in the client's user interface.
    /// </summary>
    /// <returns>true if the element is enabled; otherwise, false.</returns>
    public bool IsEnabled
    {
      // Reads the first control only; the others are kept in step by the setter and the
      // IsEnabledChanged handler.
      get
      {
        if (ToolControl == null || ToolControl.Count == 0)
        {
          // Thrown as ArgumentNullException with the message passed as the parameter name.
          throw new ArgumentNullException(Properties.Resources.ControlNotCreatedTextError);
        }

        return ToolControl[0].IsEnabled;
      }
      set
      {
        if (ToolControl == null || ToolControl.Count == 0)
        {
          throw new ArgumentNullException(Properties.Resources.ControlNotCreatedTextError);
        }

        foreach (Control control in this.ToolControl)
        {
          control.IsEnabled = value;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether gets a value which defines if the toolItem has control created.
    /// </summary>
    /// <value><c>true</c> if the toolItem has control created; otherwise, <c>false</c>.</value>
    public bool HasControls { get { return this.ToolControl.Count > 0; } }

    /// <summary>
    /// Gets or sets a value indicating whether item is checked.
    /// </summary>
    /// <value><c>true</c> if indicating whether item is checked; otherwise, <c>false</c>.</value>
    public bool IsChecked
    {
      get
      {
        // Throws when no control exposes IsChecked, since the null returned cannot be unboxed to
        // bool.
        return (bool)this.GetPropertyValue("IsChecked");
      }

      set
      {
        this.SetPropertyValue("IsChecked", value);
      }
    }

    /// <summary>
    /// Gets or sets the the tool item definition <see cref="ToolButtonDefinition"/>.
    /// </summary>
    /// <value>The dynamic button description.</value>
    public ToolButtonDefinition DynamicButtonDescription { get; set; }

    /// <summary>
    /// Gets or sets the tool tip of the current command tool item.
    /// </summary>
    /// <value>The tool tip.</value>
    public string ToolTip { get; set; }

    /// <summary>
    /// Gets or sets the tool control.
    /// </summary>
    /// <value>The tool control.</value>
    private Collection<Control> ToolControl { get; set; }

    /// <summary>
    /// Adds the control created to the synchronization container.
    /// </summary>
    /// <param name="control">Control created and passed to the container.</param>
    public void AddControl(Control control)
    {
      // Every added control is synchronised with the others: enabling or checking one is copied to
      // all.
      this.ToolControl.Add(control);

      control.IsEnabledChanged += control_IsEnabledChanged;

      Type type = control.GetType();
      // Checked and Unchecked are looked up by reflection, so any control type exposing those
      // routed events is hooked, not only ToggleButton.
      EventInfo checkedEvent = type.GetEvent("Checked");

      if (checkedEvent != null)
      {
        MethodInfo methodInfo = checkedEvent.GetAddMethod();
        methodInfo.Invoke(control, new object[] { new RoutedEventHandler(this.control_Checked) });
      }

      EventInfo uncheckedEvent = type.GetEvent("Unchecked");

      if (uncheckedEvent != null)
      {
        MethodInfo methodInfo = uncheckedEvent.GetAddMethod();
        methodInfo.Invoke(control, new object[] { new RoutedEventHandler(this.control_UnChecked) });
      }
    }

    /// <summary>
    /// Determines if the passed control is already on the <see cref="CommandToolItem"/>.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <returns></returns>
    public bool ContainsControl(object control)
    {
      // Throws InvalidCastException when the object is not a Control.
      return ContainsControl((Control)control);
    }

    /// <summary>
    /// Determines if the passed control is already on the <see cref="CommandToolItem"/>.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <returns>Wheter the control is currently in the <see cref="CommandToolItem"/></returns>
    public bool ContainsControl(Control control)
    {
      return this.ToolControl.Contains(control);
    }

    private void control_Checked(object sender, RoutedEventArgs e)
    {
      this.IsChecked = true;
    }

    private void control_UnChecked(object sender, RoutedEventArgs e)
    {
      this.IsChecked = false;
    }

    private void control_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Setting IsEnabled on the other controls raises their IsEnabledChanged again, but WPF only
      // raises it on a real change, so the loop ends once all agree. Changes that do not come from
      // a local value (such as coercion by a disabled parent) are not copied.
      if (!e.NewValue.Equals(((DependencyObject)sender).ReadLocalValue(UIElement.IsEnabledProperty)))
      {
        return;
      }

      IsEnabled = (bool)e.NewValue;
    }

    /// <summary>
    /// Returns the value from the first control that has the property, or null when none has it.
    /// </summary>
    private object GetPropertyValue(string name)
    {
      if (this.ToolControl != null)
      {
        foreach (Control control in this.ToolControl)
        {
          Type type = control.GetType();
          PropertyInfo pi = type.GetProperty(name);
          if (pi != null)
          {
            return pi.GetValue(control, null);
          }
        }
      }
      else
      {
        throw new ArgumentNullException("The control has not been created yet");
      }

      return null;
    }

    /// <summary>
    /// Sets the property on every control that has it and skips the rest silently.
    /// </summary>
    private void SetPropertyValue(string name, object value)
    {
      if (this.ToolControl != null)
      {
        foreach (Control control in this.ToolControl)
        {
          Type type = control.GetType();
          PropertyInfo pi = type.GetProperty(name);
          if (pi != null)
          {
            pi.SetValue(control, value, null);
          }
        }
      }
      else
      {
        throw new ArgumentNullException("The control has not been created yet");
      }
    }
  }
}
