// Stand-in for the LiveCharts.Wpf chart renderer, which NuGet does not serve: a plain chart that
// draws its line series and the X axis sections, maps control points to chart values linearly,
// and has no zoom, pan, animation or tooltips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LiveCharts.Configurations;
using LiveCharts.Wpf;

namespace LiveCharts
{
    public class SeriesCollection : List<LineSeries>
    {
    }

    /// <summary>
    /// A plain list, so adding values redraws nothing until Update is called or Series is
    /// reassigned, unlike LiveCharts, whose ChartValues notify the chart of changes.
    /// </summary>
    public class ChartValues<T> : List<T>
    {
    }

    public enum ZoomingOptions { None, X }

    public enum PanningOptions { Unset, X }
}

namespace LiveCharts.Configurations
{
    internal interface IPointMapper
    {
        Point Map(object value);
    }

    /// <summary>
    /// Maps a value of type T to chart coordinates.
    /// </summary>
    public class CartesianMapper<T> : IPointMapper
    {
        private Func<T, double> _x;
        private Func<T, double> _y;

        public CartesianMapper<T> X(Func<T, double> x)
        {
            _x = x;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> y)
        {
            _y = y;
            return this;
        }

        Point IPointMapper.Map(object value)
        {
            return new Point(_x((T)value), _y((T)value));
        }
    }
}

namespace LiveCharts.Wpf
{
    public class LineSeries
    {
        public object Configuration { get; set; }
        public Brush Fill { get; set; }
        public string Title { get; set; }
        public Geometry PointGeometry { get; set; }
        public IEnumerable Values { get; set; }
    }

    public class AxisSection
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public double SectionWidth { get; set; }
        public Brush Fill { get; set; }
    }

    public class Axis
    {
        public string Title { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public List<AxisSection> Sections { get; } = new List<AxisSection>();
    }

    public class CartesianChart : FrameworkElement
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            "Series", typeof(SeriesCollection), typeof(CartesianChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public bool DisableAnimations { get; set; }
        public bool Hoverable { get; set; }
        public object DataTooltip { get; set; }
        public ZoomingOptions Zoom { get; set; }
        public PanningOptions Pan { get; set; }
        public List<Axis> AxisX { get; } = new List<Axis>();
        public List<Axis> AxisY { get; } = new List<Axis>();

        /// <summary>
        /// Maps a point of the control to chart values through the first axes' ranges.
        /// </summary>
        public Point ConvertToChartValues(Point screen)
        {
            return new Point(
                AxisX[0].MinValue + screen.X / ActualWidth * (AxisX[0].MaxValue - AxisX[0].MinValue),
                AxisY[0].MaxValue - screen.Y / ActualHeight * (AxisY[0].MaxValue - AxisY[0].MinValue));
        }

        public void Update()
        {
            InvalidateVisual();
        }

        private Point ToScreen(Point value)
        {
            return new Point(
                (value.X - AxisX[0].MinValue) / (AxisX[0].MaxValue - AxisX[0].MinValue) * ActualWidth,
                (AxisY[0].MaxValue - value.Y) / (AxisY[0].MaxValue - AxisY[0].MinValue) * ActualHeight);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // A transparent background, so the whole chart takes mouse presses.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (AxisX.Count == 0 || AxisY.Count == 0)
            {
                return;
            }
            foreach (var section in AxisX[0].Sections)
            {
                var start = ToScreen(new Point(section.Value, AxisY[0].MaxValue));
                var end = ToScreen(new Point(section.Value + section.SectionWidth, AxisY[0].MinValue));
                dc.DrawRectangle(section.Fill, null, new Rect(start, end));
            }
            if (Series == null)
            {
                return;
            }
            var pen = new Pen(Brushes.SteelBlue, 1);
            // Every series is drawn as the same thin steel-blue polyline. Fill and PointGeometry
            // are never read, so no area fill or point markers appear as they do in LiveCharts.
            foreach (var series in Series.Where(s => s.Values != null))
            {
                var mapper = (IPointMapper)series.Configuration;
                var points = series.Values.Cast<object>().Select(v => ToScreen(mapper.Map(v))).ToList();
                for (int i = 1; i < points.Count; i++)
                {
                    dc.DrawLine(pen, points[i - 1], points[i]);
                }
            }
        }
    }
}
