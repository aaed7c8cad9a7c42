using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.OutputPanel.DockPanel;
using Component.OutputPanel.Properties;
using System.Collections.ObjectModel;
using System.Linq;
using Component.OutputPanel.Data;

namespace Component.OutputPanel
{
    /// <summary>
    /// The output panel tool
    /// it is a proxy class for the output panel
    /// </summary>
    public class OutputProxy : BaseDockPanelProxy, IPluginModule
    {
        /// <summary>
        /// Shared key for the toolbar button, the panel announced in CreateOrShowHideView and the
        /// name checked in PanelsVisibilityChange. All three must stay equal.
        /// </summary>
        private const string OUTPUT_PANEL_NAME = "outputPanelName";

        private Collection<CommandToolItem> _panelsShowingButtons;
        /// <summary>
        /// Null until the panel is first shown, then reused for the rest of the proxy's life.
        /// </summary>
        private OutputControl _outputPanel;

        /// <summary>
        /// Occurs when [dock panel show hide].
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>The name of the module.</value>
        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        /// <summary>
        /// Gets the module version.
        /// </summary>
        /// <value>The module version.</value>
        public string ModuleVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Gets the module author.
        /// </summary>
        /// <value>The author.</value>
        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        /// <summary>
        /// Gets the module description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        /// <summary>
        /// Gets the appropriate image.
        /// </summary>
        /// <value>The image.</value>
        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Resources.Bug16); }
        }

        /// <summary>
        /// Gets the appropriate image big
        /// </summary>
        /// <value>The image.</value>
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Bug32); }
        }

        /// <summary>
        /// Gets the load sequence of this module.
        /// </summary>
        public int LoadSequence
        {
            get { return -5000000; }
        }

        /// <summary>
        /// Gets the panel showing buttons.
        /// </summary>
        /// <value>The _panels showing buttons.</value>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                // Built once on first access and cached, so later calls return the same collection
                // and the same button.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();

                    CommandToolItem toolButton = new CommandToolItem();

                    toolButton.DynamicButtonDescription = new ToolButtonDefinition();
                    toolButton.DynamicButtonDescription.Width = 60;
                    toolButton.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    toolButton.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
                    toolButton.DynamicButtonDescription.IsToggleable = true;
                    toolButton.DynamicButtonDescription.Header = Resources.PanelButtonHeader;
                    toolButton.ToolTip = Resources.PanelButtonToolTip;

                    // Must match the panel name passed to DockPanelShowHide, or
                    // PanelsVisibilityChange cannot find this button again.
                    toolButton.DynamicButtonDescription.UniqueName = OUTPUT_PANEL_NAME;
                    toolButton.DynamicButtonDescription.Image = new Image();
                    toolButton.DynamicButtonDescription.Image.BeginInit();
                    toolButton.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Bug16);
                    toolButton.DynamicButtonDescription.Image.EndInit();
                    toolButton.DynamicButtonDescription.LargeImage = new Image();
                    toolButton.DynamicButtonDescription.LargeImage.BeginInit();
                    toolButton.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Bug32);
                    toolButton.DynamicButtonDescription.LargeImage.EndInit();
                    toolButton.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;
                    _panelsShowingButtons.Add(toolButton);
                }

                return _panelsShowingButtons;
            }
        }

        /// <summary>
        /// Called when [closing].
        /// </summary>
        public void Closing()
        {
        }

        /// <summary>
        /// Initializes the specified init data.
        /// </summary>
        /// <param name="initData">The init data.</param>
        public void Initialize(PluginInitData initData)
        {
        }

        /// <summary>
        /// Called when [initialized].
        /// </summary>
        public void Initialized()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputProxy"/> class.
        /// </summary>
        public OutputProxy()
        {
            // The subscription lasts as long as the proxy. Messages raised before the panel exists
            // are dropped, not queued.
            MessengerInfoMessage.GlobalInfoMessage += new InfoMessageEventHandler(InfoMessage_InfoMessage);
        }

        private void InfoMessage_InfoMessage(object sender, InfoMessageEventArgs e)
        {
            // While no panel has been created, incoming messages are discarded.
            if (_outputPanel != null)
            {
                _outputPanel.AddMessage(sender, e);
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonShowHideViewPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // The first click always creates and shows the panel. Later clicks follow the checked
            // state of the button that was clicked.
            if (_outputPanel == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                CommandToolItem senderButton = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                this.CreateOrShowHideView(senderButton.IsChecked);
            }
        }

        private void CreateOrShowHideView(bool makeVisible)
        {
            if (_outputPanel == null)
            {
                _outputPanel = new OutputControl();
                // NaN width and height mean automatic size in WPF, so the panel takes whatever
                // area the docking host gives it.
                _outputPanel.Height = Double.NaN;
                _outputPanel.Width = Double.NaN;

            }

            // With no subscriber the control is still created but never handed to a host, so it is
            // not shown. Each call builds a new icon image that is not stretched.
            if (DockPanelShowHide != null)
            {
                Image image = new Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Resources.Bug16);
                image.Stretch = System.Windows.Media.Stretch.None;
                image.EndInit();
                DockPanelShowHide(this, new PanelCreationEventArgs(_outputPanel, makeVisible, Resources.TabName,
                    image, AllowDockType.Bottom, OUTPUT_PANEL_NAME));
            }
        }

        /// <summary>
        /// Requests the show panels.
        /// </summary>
        public override void RequestShowPanels()
        {
            // Shows the panel and creates it on first use.
            this.CreateOrShowHideView(true);
        }

        /// <summary>
        /// Panelses the visibility change.
        /// It is triggered then the user closed the panel (runs on UI thread)
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="panelName">Name of the panel.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
            // The host calls this when the user closes the panel. Keeping the toggle button in
            // step means its next click shows the panel again instead of hiding it. Only this
            // panel's name is handled, and the button lookup is ordinal.
            if (OUTPUT_PANEL_NAME.Equals(panelName))
            {
                CommandToolItem b = _panelsShowingButtons.FirstOrDefault(i => i.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));

                if (b != null)
                {
                    b.IsChecked = isVisible;
                }
            }
        }

        public  bool WriteConfiguration(string filename)
        {
            return true;
        }

        public void ReadConfiguration(string filename)
        {
        }
    }
}
