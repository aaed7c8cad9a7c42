#pragma warning disable 1591

namespace BibleWPF.Controls {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// PrintControl
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class PrintControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 21 "..\..\..\Controls\PrintControl.xaml"
        internal System.Windows.Controls.Button ButtonPrint;
        
        #line default
        #line hidden
        
        
        #line 44 "..\..\..\Controls\PrintControl.xaml"
        internal System.Windows.Controls.TextBlock textBlock1;
        
        #line default
        #line hidden
        
        
        #line 45 "..\..\..\Controls\PrintControl.xaml"
        internal System.Windows.Controls.TextBlock textBlock2;
        
        #line default
        #line hidden
        
        
        #line 47 "..\..\..\Controls\PrintControl.xaml"
        internal System.Windows.Controls.ScrollViewer ScrollViewer;
        
        #line default
        #line hidden
        
        
        #line 48 "..\..\..\Controls\PrintControl.xaml"
        internal System.Windows.Controls.Viewbox Viewbox;
        
        #line default
        #line hidden
        
        
        #line 49 "..\..\..\Controls\PrintControl.xaml"
        internal System.Windows.Controls.FlowDocumentPageViewer DocumentPageViewer;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/BibleWPF;component/controls/printcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Controls\PrintControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 12 "..\..\..\Controls\PrintControl.xaml"
            ((BibleWPF.Controls.PrintControl)(target)).AddHandler(System.Windows.Input.Mouse.MouseUpEvent, new System.Windows.Input.MouseButtonEventHandler(this.UserControl_MouseUp));
            
            #line default
            #line hidden
            break;
            case 2:
            this.ButtonPrint = ((System.Windows.Controls.Button)(target));
            
            #line 21 "..\..\..\Controls\PrintControl.xaml"
            this.ButtonPrint.Click += new System.Windows.RoutedEventHandler(this.ButtonPrint_Click);
            
            #line default
            #line hidden
            break;
            case 3:
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.textBlock2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.ScrollViewer = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 6:
            this.Viewbox = ((System.Windows.Controls.Viewbox)(target));
            return;
            case 7:
            this.DocumentPageViewer = ((System.Windows.Controls.FlowDocumentPageViewer)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
