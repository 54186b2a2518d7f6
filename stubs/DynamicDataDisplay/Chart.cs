// STAND-IN for the third-party WPF chart library (DynamicDataDisplay), which no registry serves:
// only the members the mixer charts call. The plotter draws each line graph's points as a line,
// scaled to fit the plotter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>What the plotter shows; FitToView fits it to every point.</summary>
    public class Viewport
    {
        private readonly ChartPlotter plotter;

        internal Viewport(ChartPlotter plotter)
        {
            this.plotter = plotter;
        }

        public void FitToView()
        {
            // This stub only redraws, and OnRender always scales to every point. In
            // DynamicDataDisplay, FitToView sets the plotter's visible rectangle to the bounds of
            // the data.
            plotter.InvalidateVisual();
        }
    }

    /// <summary>A plotter of line graphs between two axes.</summary>
    [ContentProperty("Children")]
    public class ChartPlotter : FrameworkElement
    {
        public ChartPlotter()
        {
            Viewport = new Viewport(this);
            Children.CollectionChanged += (s, e) =>
            {
                foreach (LineGraph graph in (e.NewItems ?? new object[0]).OfType<LineGraph>()) graph.Plotter = this;
                InvalidateVisual();
            };
        }

        public ObservableCollection<object> Children { get; } = new ObservableCollection<object>();
        public object MainHorizontalAxis { get; set; }
        public object MainVerticalAxis { get; set; }
        public Viewport Viewport { get; private set; }

        /// <summary>
        /// This stub draws only a frame and the lines, scaled together to the bounds of all points.
        /// The library's plotter also draws its axes and grid and keeps its own visible area.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            List<Tuple<LineGraph, Point[]>> lines = Children.OfType<LineGraph>().Where(g => g.DataSource != null)
                .Select(g => Tuple.Create(g, g.DataSource.GetPoints().ToArray())).Where(t => t.Item2.Length > 0).ToList();
            Point[] all = lines.SelectMany(t => t.Item2).ToArray();
            if (all.Length == 0 || RenderSize.Width <= 0 || RenderSize.Height <= 0) return;
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X), minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            double w = maxX - minX == 0 ? 1 : maxX - minX, h = maxY - minY == 0 ? 1 : maxY - minY;
            Func<Point, Point> screen = p => new Point((p.X - minX) / w * RenderSize.Width, RenderSize.Height - (p.Y - minY) / h * RenderSize.Height);
            foreach (var line in lines)
            {
                Pen pen = line.Item1.LinePen ?? new Pen(Brushes.Black, line.Item1.StrokeThickness);
                if (pen.Thickness <= 0 || line.Item1.StrokeThickness <= 0) continue;
                for (int i = 1; i < line.Item2.Length; i++) dc.DrawLine(pen, screen(line.Item2[i - 1]), screen(line.Item2[i]));
            }
        }
    }

    /// <summary>A plotter whose horizontal axis is time.</summary>
    public class TimeChartPlotter : ChartPlotter
    {
    }

    /// <summary>A line through the points of its data source.</summary>
    public class LineGraph : FrameworkElement
    {
        private IPointDataSource dataSource;

        internal ChartPlotter Plotter { get; set; }

        public Pen LinePen { get; set; }
        public double StrokeThickness { get; set; } = 1;

        public IPointDataSource DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource != null) dataSource.DataChanged -= Redraw;
                dataSource = value;
                if (dataSource != null) dataSource.DataChanged += Redraw;
                Redraw(this, EventArgs.Empty);
            }
        }

        private void Redraw(object sender, EventArgs e)
        {
            Plotter?.Dispatcher.BeginInvoke(new Action(() => Plotter.InvalidateVisual()));
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>Points a line graph draws.</summary>
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
        event EventHandler DataChanged;
    }

    /// <summary>Items mapped to points (by X and Y mappings, or one XY mapping); appending redraws the graph.</summary>
    public class ObservableDataSource<T> : IPointDataSource
    {
        private Func<T, double> x = t => 0d, y = t => 0d;
        private Func<T, Point> xy;

        public ObservableDataSource()
        {
            Collection.CollectionChanged += (s, e) => DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public ObservableCollection<T> Collection { get; } = new ObservableCollection<T>();

        public event EventHandler DataChanged;

        public void SetXMapping(Func<T, double> mapping) { x = mapping; }
        public void SetYMapping(Func<T, double> mapping) { y = mapping; }
        public void SetXYMapping(Func<T, Point> mapping) { xy = mapping; }

        /// <summary>Appends an item on the dispatcher's thread.</summary>
        public void AppendAsync(Dispatcher dispatcher, T item)
        {
            dispatcher.BeginInvoke(new Action(() => Collection.Add(item)));
        }

        public void AppendMany(IEnumerable<T> items)
        {
            foreach (T item in items) Collection.Add(item);
        }

        public IEnumerable<Point> GetPoints()
        {
            return Collection.ToList().Select(t => xy != null ? xy(t) : new Point(x(t), y(t)));
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>A time axis: TimeSpans become numbers by the linear conversion SetConversion sets (seconds at first).</summary>
    public class HorizontalTimeSpanAxis : FrameworkElement
    {
        private double min, max = 1;
        private TimeSpan minValue, maxValue = TimeSpan.FromSeconds(1);

        public double FixedStep { get; set; }

        public void SetConversion(double min, TimeSpan minValue, double max, TimeSpan maxValue)
        {
            this.min = min;
            this.max = max;
            this.minValue = minValue;
            this.maxValue = maxValue == minValue ? minValue + TimeSpan.FromSeconds(1) : maxValue;
        }

        public double ConvertToDouble(TimeSpan value)
        {
            return min + (value - minValue).TotalSeconds / (maxValue - minValue).TotalSeconds * (max - min);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    /// <summary>A vertical axis of whole numbers.</summary>
    public class VerticalIntegerAxis : FrameworkElement
    {
        public double FixedStep { get; set; }
    }
}
