// Stand-in for the WPF Toolkit charting series, written from this program's callers; the Chart draws them.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AnimationSequence
    {
        FirstToLast
    }

    /// <summary>
    /// A series of points read from ItemsSource; never put in the visual tree.
    /// AnimationSequence and IsSelectionEnabled are kept only: the plain drawing has no animation or selection.
    /// </summary>
    public abstract class DataPointSingleSeriesWithAxes : Control
    {
        public object Title { get; set; }

        public AnimationSequence AnimationSequence { get; set; }

        public bool IsSelectionEnabled { get; set; }

        public IEnumerable ItemsSource { get; set; }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        /// <summary>
        /// (category, value) of each item; an item without both properties, or with a value that is
        /// not a number, gives no point.
        /// </summary>
        internal List<KeyValuePair<string, double>> GetPoints()
        {
            var points = new List<KeyValuePair<string, double>>();
            if (ItemsSource == null)
            {
                return points;
            }

            foreach (object item in ItemsSource)
            {
                object x = ReadProperty(item, IndependentValuePath);
                object y = ReadProperty(item, DependentValuePath);
                double value;
                if (x != null && y != null
                    && double.TryParse(Convert.ToString(y, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    points.Add(new KeyValuePair<string, double>(x.ToString(), value));
                }
            }

            return points;
        }

        private static object ReadProperty(object item, string path)
        {
            var property = item == null || path == null ? null : item.GetType().GetProperty(path);
            return property == null ? null : property.GetValue(item, null);
        }
    }

    public class ColumnSeries : DataPointSingleSeriesWithAxes
    {
    }

    public class LineSeries : DataPointSingleSeriesWithAxes
    {
    }
}
