/*
 * Window that charts search hits per group. Each SearchResultSeriesItem becomes one series titled
 * with its phrase, whose points count the results in each GroupName. The chart is built on Loaded
 * and rebuilt whenever a radio button is checked, which decides between column and line series. If
 * SearchResultSeries is still null, nothing is drawn.
 */
using Bible.Common.Actions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.DataVisualization.Charting;
namespace BibleWPF.Controls
{
    /// <summary>
    /// Interaction logic for SearchReassultGraph.xaml
    /// </summary>
    public partial class SearchReassultGraph : Window
    {
        public Collection<SearchResultSeriesItem> SearchResultSeries { get; set; }
       
        public SearchReassultGraph()
        {
            InitializeComponent();

            

            Title = Properties.Resources.SearchGraphWindowTitle;
            this.Loaded += new RoutedEventHandler(SearchReassultGraph_Loaded);
        }

        void SearchReassultGraph_Loaded(object sender, RoutedEventArgs e)
        {
            CreateChart();
        }

        private void CreateChart()
        {
            if (SearchResultSeries != null)
            {
                // Clearing first makes a rebuild replace the existing series instead of adding to
                // them.
                _searchStats.Series.Clear();

               

                foreach (var item in SearchResultSeries)
                {

                    
                    // For example, results with group names A, A, B become the points (A, 2) and
                    // (B, 1) through the projection below.
                    var groups = item.SearchResults.GroupBy(g => g.GroupName);

                    // The XAML starts with _rbColumnGraph checked, so one of the two is always
                    // checked and series is never left null.
                    DataPointSingleSeriesWithAxes series = null;

                        if (_rbColumnGraph.IsChecked == true)
                        {
                            series = new ColumnSeries();
                        }
                        else if (_rbLineGraph.IsChecked == true)
                        {
                            series = new LineSeries();
                        }

                        series.Title = item.Phrase;
                        series.AnimationSequence = AnimationSequence.FirstToLast;
                        series.IsSelectionEnabled = true;
                        series.IsManipulationEnabled = true;
                        series.ItemsSource = groups.Select(g => new KeyValuePair<string, int>(g.Key, g.Count()));
                        series.IndependentValuePath = "Key";
                        series.DependentValuePath = "Value";

                        _searchStats.Series.Add(series);
                    
                }
            }
          
        }

        /// <summary>
        /// Switching the graph type rebuilds every series from scratch in the newly chosen form.
        /// </summary>
        private void GraphSelection_Checked(object sender, RoutedEventArgs e)
        {
            CreateChart();
        }
    }
}
