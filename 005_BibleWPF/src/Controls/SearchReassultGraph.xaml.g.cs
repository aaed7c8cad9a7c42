#pragma warning disable 1591

namespace BibleWPF.Controls {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// SearchReassultGraph
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class SearchReassultGraph : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.RadioButton _rbColumnGraph;
        
        internal System.Windows.Controls.RadioButton _rbLineGraph;
        
        internal System.Windows.Controls.DataVisualization.Charting.Chart _searchStats;
        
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
            System.Uri resourceLocater = new System.Uri("/BibleWPF;component/controls/searchreassultgraph.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Controls\SearchReassultGraph.xaml"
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
            this._rbColumnGraph = ((System.Windows.Controls.RadioButton)(target));
            
            #line 15 "..\..\..\Controls\SearchReassultGraph.xaml"
            this._rbColumnGraph.Checked += new System.Windows.RoutedEventHandler(this.GraphSelection_Checked);
            
            #line default
            #line hidden
            return;
            case 2:
            this._rbLineGraph = ((System.Windows.Controls.RadioButton)(target));
            
            #line 16 "..\..\..\Controls\SearchReassultGraph.xaml"
            this._rbLineGraph.Checked += new System.Windows.RoutedEventHandler(this.GraphSelection_Checked);
            
            #line default
            #line hidden
            return;
            case 3:
            this._searchStats = ((System.Windows.Controls.DataVisualization.Charting.Chart)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
