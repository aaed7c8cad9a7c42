/*
 * A WPF image-viewer plugin view that shows an image file with an optional formatted description
 * and lets the user zoom and pan it with the mouse. ShowImage puts each request on requestQueue
 * and makes sure one worker thread is running. That worker only hands the whole drain to the UI
 * dispatcher, where each request in turn becomes the current one and loads its bitmap and
 * description into the panel. The plugin properties read their text and icons from the assembly
 * resources. The click, slider and mouse handlers switch the panel between fit-to-window and
 * zoomed display and turn a captured left-button drag into scroll offsets.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using System.Threading;
using System.Windows.Threading;

using System.IO;

using System.Reflection;
using System.Windows.Media.Imaging;
using System.Resources;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin;

using Bible.Controls;

using Component.ImageViewer.Objects;

namespace Component.ImageViewer.StandardView
{
    public partial class ImageViewer : ViewPlugin.ImageViewerBase, IPluginInfo
    {
        const int        LINENOWRAPWIDTH            = 2000;
        const string     INTERLINEAR_BUTTON_NAME    = "btnStandardView";
        
        /// <summary>
        /// Toolbar toggle button built on the first read of ActivatingButton and cached here, so
        /// every later read returns the same instance.
        /// </summary>
        CommandToolItem  _viewPanelShowHide;
        
        /// <summary>
        /// The request last taken from the queue, which OnRefreshView replays; ProcessTask sets it
        /// together with _viewDisplayArgs.
        /// </summary>
        ViewDisplayArguments _viewDisplayArguments;
        ViewDisplayArguments _viewDisplayArgs;
        
        /// <summary>
        /// The current worker thread, read and replaced only under lockObject; null or not alive
        /// means no drain is pending.
        /// </summary>
        Thread            newThread;
        
        public String ModuleName 
        {
            get { return Properties.Resources.ComponentViewName; }
        }

        public String ModuleVersion 
        {
            // Taken from the assembly metadata, so it tracks the built assembly rather than a
            // resource string.
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public String Author 
        {
            get { return Properties.Resources.ModuleAuthor; }
        }

        public String Description
        { 
            get { return Properties.Resources.ModuleDescription; } 
        }

        public BitmapImage ModuleImage 
        {
            get { return CommonFunctions.GetImage(Properties.Resources.ImageViewer16); }
        }

        public BitmapImage ModuleImageBig 
        {
            get { return CommonFunctions.GetImage(Properties.Resources.ImageViewer32); }
        }
        
        public int LoadSequence
        {
            get { return 1910; }
        }

        public override CommandToolItem ActivatingButton
        {
            get 
            {
                // Lazy creation: the button and both of its images are built once.
                if(_viewPanelShowHide == null)
                {
                    _viewPanelShowHide = new CommandToolItem();
                    
                    _viewPanelShowHide.DynamicButtonDescription                             = new ToolButtonDefinition();

                    _viewPanelShowHide.DynamicButtonDescription.Width                   = 50.0D;
                    _viewPanelShowHide.DynamicButtonDescription.ImagePosition           = ButtonImagePosition.Right;

                    _viewPanelShowHide.DynamicButtonDescription.PartVisibility          = ButtonPartVisibility.ImageOnly;
                    _viewPanelShowHide.DynamicButtonDescription.IsToggleable            = true;

                    _viewPanelShowHide.DynamicButtonDescription.Header                  = Properties.Resources.ButtonViewName;
                    _viewPanelShowHide.ToolTip                                          = Properties.Resources.ButtonViewToolTip;
                   
                    _viewPanelShowHide.DynamicButtonDescription.UniqueName              = INTERLINEAR_BUTTON_NAME;
                    
                    _viewPanelShowHide.DynamicButtonDescription.Image                   = new Image();
                    // BeginInit/EndInit group the Source assignment into one initialization of the
                    // Image element.
                    _viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
                    _viewPanelShowHide.DynamicButtonDescription.Image.Source           = CommonFunctions.GetImage(Properties.Resources.ImageViewer16);
                    _viewPanelShowHide.DynamicButtonDescription.Image.EndInit();

                    _viewPanelShowHide.DynamicButtonDescription.LargeImage              = new Image();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.Source      = CommonFunctions.GetImage(Properties.Resources.ImageViewer32);
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
                }
                return _viewPanelShowHide;
            }
        }

    
        private ManualResetEvent _textFormattingSync        = new ManualResetEvent(true);
        private ManualResetEvent _textQuoteFormattingSync   = new ManualResetEvent(true);
        
        /// <summary>
        /// Written by ShowImage on the caller's thread and emptied by ProcessTask on the UI thread.
        /// </summary>
        private SyncQueue<ViewDisplayArguments> requestQueue      = new SyncQueue<ViewDisplayArguments>();
        
        
      

        /// <summary>
        /// Makes the "is a worker running" check and the start of a new worker one step, both in
        /// ShowImage and at the end of ProcessTask.
        /// </summary>
        private System.Object   lockObject  = new System.Object();
        
        public ImageViewer()
        {
            InitializeComponent();
        }
       
        public override void OnRefreshView()
        {
            // Queues the current request again; before any image has been shown this is null, and
            // ShowImage ignores it.
            ShowImage(this._viewDisplayArguments);
        }

        public override void ShowImage(ViewDisplayArguments viewDisplayArgs)
        {
            if(viewDisplayArgs == null) return;
            
            // The request is queued before the lock is taken, so a drain that is already running
            // can pick it up without a new thread.
            requestQueue.Enqueue(viewDisplayArgs);
            
            lock(lockObject)
            {
                // A new thread starts only when none is alive; otherwise the running drain or the
                // restart check at the end of ProcessTask handles the queued request.
                if(newThread == null || !newThread.IsAlive)
                {
                    ThreadStart childref    = new ThreadStart(ProcessTask);
                    newThread               = new Thread(childref);
                    newThread.Start();
                }
            }
        }
        
       
        public void ProcessTask()
        {
            // Invoke blocks the worker until the whole loop has run on the UI thread, so every
            // control is touched only there. Count is checked on each pass, so requests queued
            // during the drain are handled in the same call.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    while(this.requestQueue.Count > 0)
                    {
                        ViewDisplayArguments viewDisplayArguments = this.requestQueue.Dequeue();
                        
                        try
                        {
                            this._viewDisplayArguments  = viewDisplayArguments;
                            this._viewDisplayArgs       = viewDisplayArguments;
                            
                            // When the file is missing, the request still becomes current, but the
                            // panel keeps the previous image and description.
                            if(System.IO.File.Exists(_viewDisplayArgs.ImageLocation))
                            {
                                BitmapImage bitmap = new BitmapImage();
                                bitmap.BeginInit();
                                bitmap.UriSource    = new Uri(_viewDisplayArgs.ImageLocation, UriKind.RelativeOrAbsolute);
                                // OnLoad reads the whole image into memory during EndInit, so the
                                // file is not held open afterward.
                                bitmap.CacheOption  = BitmapCacheOption.OnLoad;
                                bitmap.EndInit();
                                
                                ImageViewerPanel.Source     = bitmap;
                                // Uniform fits the image to the panel at its aspect ratio and
                                // overrides the None that a zoom left behind.
                                ImageViewerPanel.Stretch    = System.Windows.Media.Stretch.Uniform;
                                
                                if(string.IsNullOrEmpty(_viewDisplayArgs.Description))
                                {
                                    this.ImageDescriptionBox.Document.Blocks.Clear();
                                    
                            
                                    // Height 0 hides the box and stops an old description from
                                    // showing under the new image.
                                    this.ImageDescriptionBox.Height = 0;
                                }
                                
                                else
                                {
                                    // NaN means automatic height, which undoes the 0 that a
                                    // request without a description set.
                                    this.ImageDescriptionBox.Height = double.NaN;
                                    
                                    this.ImageDescriptionBox.FontFamily = new FontFamily("Times New Roman");
                                    this.ImageDescriptionBox.SetText(_viewDisplayArgs.Description);

                                    // A RichTextBox needs IsDocumentEnabled before embedded
                                    // elements such as hyperlinks respond to the user.
                                    this.ImageDescriptionBox.IsDocumentEnabled = true;
                                    this.ImageDescriptionBox.ApplyBibleReferenceLinks();
                                }
                            }
                        }
                        
                        catch(Exception e)
                        {
                            // A failing request is reported and the loop goes on with the next
                            // one.
                            MessengerInfoMessage.SendExceptionMessage(this, e);
                        }
                    }
                }));

            // A request queued after the drain ended, while this thread was still alive, gets a
            // new worker.
            lock(lockObject)
            {
                // ShowImage queues outside the lock and then checks newThread under it. Whichever
                // of the two takes the lock second sees the other's change, so a late request
                // always gets a worker.
                newThread = null;
                if(requestQueue.Count > 0)
                {
                    newThread = new Thread(new ThreadStart(ProcessTask));
                    newThread.Start();
                }
            }
        }

        #region information...
        
        
        private void SetOriginalSize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // None shows the image at its own pixel size, and the slider returns to 1.0.
            this.ImageViewerPanel.Stretch = System.Windows.Media.Stretch.None;
            this.ZoomSlider.Value         = 1.0;
        }

        private void SetWindowSize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The slider is reset first because a change in its value runs
            // ZoomSlider_ValueChanged, which sets None; setting Uniform afterward keeps the fit.
            this.ZoomSlider.Value                   = 1.0;
            this.ImageViewerPanel.Stretch           = System.Windows.Media.Stretch.Uniform;
            this.ImageViewerPanel.StretchDirection  = System.Windows.Controls.StretchDirection.Both;
        }

        private void ZoomSlider_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Any move of the slider turns off fitting, so the zoom value alone sets the displayed
            // size.
            this.ImageViewerPanel.Stretch = System.Windows.Media.Stretch.None;
        }
        
        Point    mouseDragStartPoint;
        Point    scrollStartOffset;
        
        private void ImageViewerPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click moves the slider by SmallChange: with 0.1 at 1.0, left gives 1.1 and
            // right gives 0.9. The slider clamps the value to its Minimum and Maximum.
            if (e.ClickCount == 2)
            {
                switch(e.ChangedButton)
                {
                    case MouseButton.Left:
                        this.ZoomSlider.Value += this.ZoomSlider.SmallChange; 
                        break;
                        
                    case MouseButton.Right:
                    
                        this.ZoomSlider.Value -= this.ZoomSlider.SmallChange; 
                        break;
                }
            }
            
            // The first press of a double-click also arrives with ClickCount 1, so the drag setup
            // and mouse capture run then too.
            if (e.ClickCount == 1)
            {
                // Positions are taken relative to the scroll viewer, which does not move while its
                // content scrolls, so later deltas are measured against a fixed frame.
                mouseDragStartPoint = e.GetPosition(this.myScrollViewer);
                
                this.scrollStartOffset.X    = this.myScrollViewer.HorizontalOffset;
                this.scrollStartOffset.Y    = this.myScrollViewer.VerticalOffset;

                // Update the cursor if can scroll or not
                if (this.myScrollViewer.ExtentWidth  > this.myScrollViewer.ViewportWidth ||
                    this.myScrollViewer.ExtentHeight > this.myScrollViewer.ViewportHeight) 
                {
                    // The hand cursor is loaded from an embedded resource only when the content is
                    // larger than the viewport on some axis, that is, when a drag can scroll.
                    Assembly _executing = Assembly.GetExecutingAssembly();
                    using(Stream stream = _executing.GetManifestResourceStream("Component.ImageViewer.StandardView.Resources.Hand.cur"))
                    {
                        this.ImageViewerPanel.Cursor = new Cursor(stream);
                    }
                }
                
                else
                {
                    this.ImageViewerPanel.Cursor = Cursors.Arrow;
                }
                
                // Capture sends MouseMove and MouseUp to the panel even outside its bounds, and
                // IsMouseCaptured serves as the "drag in progress" flag.
                this.ImageViewerPanel.CaptureMouse();
            }
        }


        private void ImageViewerPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.ImageViewerPanel.IsMouseCaptured)
            {
                // Calculate the current position of the mouse.
                Point currentPosition = e.GetPosition(this.myScrollViewer);
                // Both branches on each axis work out start minus current. With start X 100 and
                // current X 130 the delta is -30, so the offset drops by 30 and the image follows
                // the pointer.
                Point delta = new Point((currentPosition.X > this.mouseDragStartPoint.X) ? -(currentPosition.X - this.mouseDragStartPoint.X) : (this.mouseDragStartPoint.X - currentPosition.X),
                                        (currentPosition.Y > this.mouseDragStartPoint.Y) ? -(currentPosition.Y - this.mouseDragStartPoint.Y) : (this.mouseDragStartPoint.Y - currentPosition.Y));
                
                // Scroll to new position (Opposite from scrolling - hand scrolling :)).
                this.myScrollViewer.ScrollToHorizontalOffset(this.scrollStartOffset.X + delta.X);
                // The ScrollViewer clamps both offsets to its scrollable range, so dragging past
                // an edge stops there.
                this.myScrollViewer.ScrollToVerticalOffset(this.scrollStartOffset.Y + delta.Y);
            }
        }

        private void ImageViewerPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ImageViewerPanel.IsMouseCaptured)
            {
                // Releasing the capture ends the drag, and MouseMove stops scrolling until the
                // next press.
                this.ImageViewerPanel.Cursor = Cursors.Arrow;
                this.ImageViewerPanel.ReleaseMouseCapture();
            }
        }
        
        #endregion information...
    }
}
