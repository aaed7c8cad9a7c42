// Stand-in for the WPF Toolkit Chart, written from this program's callers: draws its series as columns or lines with a legend.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : Control
    {
        private const double LegendWidth = 160, AxisWidth = 40, LabelHeight = 20, Pad = 10;

        private static readonly Brush[] Palette =
        {
            Brushes.SteelBlue, Brushes.OrangeRed, Brushes.ForestGreen, Brushes.Goldenrod, Brushes.MediumPurple, Brushes.Teal, Brushes.Sienna
        };

        public Chart()
        {
            Series = new ObservableCollection<DataPointSingleSeriesWithAxes>();
            // Only adding or removing a series redraws; a later change to a series' items does
            // not, unlike the toolkit.
            Series.CollectionChanged += (s, e) => InvalidateVisual();
        }

        public ObservableCollection<DataPointSingleSeriesWithAxes> Series { get; private set; }

        public object LegendTitle { get; set; }

        /// <summary>
        /// Draws everything itself with fixed sizes, palette and font, where the toolkit Chart
        /// builds its plot area, axes and legend from a control template.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var points = Series.Select(s => s.GetPoints()).ToList();
            // Categories in first-seen order over all series, one equal slot each.
            var categories = points.SelectMany(p => p.Select(x => x.Key)).Distinct().ToList();
            double max = points.SelectMany(p => p.Select(x => x.Value)).DefaultIfEmpty(0).Max();

            var plot = new Rect(AxisWidth, Pad,
                Math.Max(0, ActualWidth - AxisWidth - LegendWidth - Pad), Math.Max(0, ActualHeight - Pad - LabelHeight));
            var axisPen = new Pen(Brushes.Black, 1);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.TopLeft);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);
            DrawText(dc, "0", new Point(Pad, plot.Bottom - 8));
            // The value axis is labelled only at 0 and the largest value, whereas the toolkit
            // picks its own range and tick interval.
            DrawText(dc, max.ToString(CultureInfo.CurrentCulture), new Point(Pad, plot.Top - 8));

            double slot = categories.Count == 0 ? 0 : plot.Width / categories.Count;
            for (int c = 0; c < categories.Count; c++)
            {
                DrawText(dc, categories[c], new Point(plot.Left + c * slot + 2, plot.Bottom + 2));
            }

            for (int i = 0; i < Series.Count; i++)
            {
                Brush brush = Palette[i % Palette.Length];
                var linePoints = new List<Point>();
                foreach (var point in points[i])
                {
                    int c = categories.IndexOf(point.Key);
                    double height = max <= 0 ? 0 : point.Value / max * plot.Height;
                    if (Series[i] is ColumnSeries)
                    {
                        // Columns of all series stand side by side in the category's slot.
                        double width = slot / Series.Count;
                        dc.DrawRectangle(brush, null, new Rect(plot.Left + c * slot + i * width + 1, plot.Bottom - height, Math.Max(0, width - 2), height));
                    }
                    else
                    {
                        linePoints.Add(new Point(plot.Left + (c + 0.5) * slot, plot.Bottom - height));
                    }
                }

                linePoints.Sort((a, b) => a.X.CompareTo(b.X));
                for (int p = 0; p < linePoints.Count; p++)
                {
                    if (p > 0)
                    {
                        dc.DrawLine(new Pen(brush, 2), linePoints[p - 1], linePoints[p]);
                    }

                    dc.DrawEllipse(brush, null, linePoints[p], 3, 3);
                }
            }

            double legendLeft = ActualWidth - LegendWidth, y = Pad;
            DrawText(dc, LegendTitle == null ? string.Empty : LegendTitle.ToString(), new Point(legendLeft, y));
            for (int i = 0; i < Series.Count; i++)
            {
                y += LabelHeight;
                dc.DrawRectangle(Palette[i % Palette.Length], null, new Rect(legendLeft, y + 3, 10, 10));
                DrawText(dc, Series[i].Title == null ? string.Empty : Series[i].Title.ToString(), new Point(legendLeft + 16, y));
            }
        }

        private void DrawText(DrawingContext dc, string text, Point origin)
        {
            dc.DrawText(new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip), origin);
        }
    }
}
