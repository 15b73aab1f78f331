/*
 * Shows a dialog that plots a signal against time and lets the user mark two intervals on it, a
 * baseline band and a signal band, each drawn as a translucent X-axis section. The nested model
 * holds the four edge positions and seeds them from the time array, and the window draws the bands
 * from those positions. Pressing near an edge picks it through GetClosestEdge, moving the mouse
 * writes the new X into the model, and UpdateSignalPlot redraws both bands. Edits in the four text
 * boxes trigger the same redraw, and OK ends the dialog with a true result.
 */
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using Precognition.ViewModels;

namespace Dialogs
{
    /// <summary>
    /// Interaction logic for SignalSelection.xaml
    /// </summary>
    public partial class SignalSelection : Window
    {
        public SignalSelectionModel Model { get; set; }

        /// <summary>
        /// totalBeam and time are paired by index, so time needs at least as many entries as
        /// totalBeam. time also needs at least two entries, because the model averages neighbouring
        /// steps, and totalBeam must not be empty, because its Max sets the Y range.
        /// </summary>
        public SignalSelection(double[] totalBeam, double[] time)
        {
            Model = new SignalSelectionModel(time);

            InitializeComponent();

            SignalChart.Hoverable = false;
            SignalChart.DataTooltip = null;

            // Add line series
            Model.SignalCollection = new SeriesCollection
                {
                    new LineSeries{
                        // Each point carries its own X and Y, so the mapper plots intensity
                        // against time rather than against point index. The transparent fill and
                        // null point geometry leave a bare line with no area and no markers.
                        Configuration = new CartesianMapper<System.Windows.Point>() // Specify axis configuration
                                                        .X(point => point.X)
                                                        .Y(point => point.Y),
                        Fill = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)),
                        Title = "Signal",
                        PointGeometry = null
                    }
                };

            // Converts intensity list to chart values for every time 
            var signalValues = new ChartValues<System.Windows.Point>();
            for (int i = 0; i < totalBeam.Length; i++)
            {
                System.Windows.Point p = new System.Windows.Point { X = time[i], Y = totalBeam[i] };
                signalValues.Add(p);
            }
            // Assign to model
            Model.SignalCollection[0].Values = signalValues;
            // Set once the series exist, since the chart's Series binding reads them only then.
            DataContext = Model;

            // Sets X axis range from zero to the last time value
            SignalChart.AxisX[0].MinValue = 0.0;
            // The X range ends at the last time value, while the model uses the maximum time; the
            // two agree when time is ascending.
            SignalChart.AxisX[0].MaxValue = time[time.Length - 1];

            // Sets Y axis range from zero to the max of intensity series
            SignalChart.AxisY[0].MinValue = 0.0;
            SignalChart.AxisY[0].MaxValue = totalBeam.Max();

            // Allows user zoom and drag through data
            SignalChart.Zoom = ZoomingOptions.X;
            SignalChart.Pan = PanningOptions.X;

            // The baseline section is added first and the signal section second. UpdateSignalPlot
            // finds them at index 0 and 1, so this order must stay.
            SignalChart.AxisX[0].Sections.Add(new AxisSection()
            {
                Name = "BLSection",
                Value = Model.Position(SignalSelectionModel.Edge.BLStartEdge),
                SectionWidth = Model.Position(SignalSelectionModel.Edge.BLEndEdge) - Model.Position(SignalSelectionModel.Edge.BLStartEdge),
                Fill = new SolidColorBrush(Color.FromArgb(50, 189, 224, 254)),
            });
            SignalChart.AxisX[0].Sections.Add(new AxisSection()
            {
                Name = "SigSection",
                Value = Model.Position(SignalSelectionModel.Edge.SigStartEdge),
                SectionWidth = Model.Position(SignalSelectionModel.Edge.SigEndEdge) - Model.Position(SignalSelectionModel.Edge.SigStartEdge),
                Fill = new SolidColorBrush(Color.FromArgb(50, 255, 0, 0)),
            });

            // A press within 2 time units of an edge grabs it; zoom and pan are then turned off so
            // the drag moves the edge and not the view, and the mouse is captured so the release is
            // seen even outside the chart.
            SignalChart.MouseLeftButtonDown += (sender, e) =>
            {
                // The screen position is converted to data units, so the 2-unit grab distance in
                // GetClosestEdge is measured in time, not pixels.
                System.Windows.Point point = SignalChart.ConvertToChartValues(e.GetPosition(SignalChart));
                SignalSelectionModel.Edge edge = Model.GetClosestEdge(point.X);
                // ActiveEdge is assigned even when it is None, so a press away from every edge
                // clears any earlier grab and MouseMove then ignores the drag.
                Model.ActiveEdge = edge;
                if (edge != SignalSelectionModel.Edge.None)
                {
                    SignalChart.Zoom = ZoomingOptions.None;
                    SignalChart.Pan = PanningOptions.Unset;
                    SignalChart.CaptureMouse();
                }
            };
            // Release always drops the capture and restores X zoom and pan, whether or not an edge
            // was grabbed.
            SignalChart.MouseLeftButtonUp += (sender, e) =>
            {
                SignalChart.ReleaseMouseCapture();
                Model.ActiveEdge = SignalSelectionModel.Edge.None;
                SignalChart.Zoom = ZoomingOptions.X;
                SignalChart.Pan = PanningOptions.X;
            };
            SignalChart.MouseMove += (sender, e) =>
            {
                if (Model.ActiveEdge != SignalSelectionModel.Edge.None)
                {
                    var point = SignalChart.ConvertToChartValues(e.GetPosition(SignalChart));
                    // The grabbed edge takes the pointer's X as it is, and the matching model
                    // property notifies its change before the bands are redrawn.
                    switch (Model.ActiveEdge)
                    {
                        case SignalSelectionModel.Edge.BLStartEdge:
                            Model.BLStart = point.X;
                            break;
                        case SignalSelectionModel.Edge.BLEndEdge:
                            Model.BLEnd = point.X;
                            break;
                        case SignalSelectionModel.Edge.SigStartEdge:
                            Model.SigStart = point.X;
                            break;
                        case SignalSelectionModel.Edge.SigEndEdge:
                            Model.SigEnd = point.X;
                            break;
                    }
                      
                    UpdateSignalPlot();
                }
            };

            // Alpha 50 of 255 makes these brushes translucent, and the colours match the two
            // sections so each text box visibly belongs to its band.
            var BlBrush = new SolidColorBrush(Color.FromArgb(50, 189, 224, 254));
            var SigBrush = new SolidColorBrush(Color.FromArgb(50, 255, 0, 0));

            BLStartTextBox.Background = BlBrush;
            BLEndTextBox.Background = BlBrush;
            SigStartTextBox.Background = SigBrush;
            SigEndTextBox.Background = SigBrush;

            // Each edit redraws from the model's current values. The handler does not parse the
            // typed text itself.
            BLStartTextBox.TextChanged += (sender, e) =>
            {
                UpdateSignalPlot();
            };
            BLEndTextBox.TextChanged += (sender, e) =>
            {
                UpdateSignalPlot();
            };
            SigStartTextBox.TextChanged += (sender, e) =>
            {
                UpdateSignalPlot();
            };
            SigEndTextBox.TextChanged += (sender, e) =>
            {
                UpdateSignalPlot();
            };
        }

        /// <summary>
        /// Moves both bands to the model's current edges. Value is the left edge and SectionWidth
        /// is the distance to the right edge, so BLStart 2 and BLEnd 25 give a band that starts at
        /// 2 with a width of 23. The Update call makes the chart redraw with the changed sections.
        /// </summary>
        private void UpdateSignalPlot()
        {
            AxisSection bl_section = SignalChart.AxisX[0].Sections[0];
            bl_section.Value = Model.BLStart;
            bl_section.SectionWidth = Model.BLEnd - Model.BLStart;
            AxisSection sig_section = SignalChart.AxisX[0].Sections[1];
            sig_section.Value = Model.SigStart;
            sig_section.SectionWidth = Model.SigEnd - Model.SigStart;
            SignalChart.Update();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window opened with ShowDialog and makes that
            // call return true.
            DialogResult = true;
        }

        /// <summary>
        /// Holds the four edges in chart X units with change notification, along with the edge
        /// being dragged and the chart's series.
        /// </summary>
        public class SignalSelectionModel : ViewModelBase
        {
            private double _bl_start;

            private double _bl_end;

            private double _sig_start;

            private double _sig_end;

            /// <summary>
            /// Each setter notifies under its own property name, so anything bound to the edge
            /// refreshes while it is dragged.
            /// </summary>
            public double BLStart 
            { 
                get
                {
                    return _bl_start;
                } 
                set
                {
                    _bl_start = value;
                    OnPropertyChanged("BLStart");
                }
            }
            public double BLEnd 
            { 
                get
                {
                    return _bl_end;
                } 
                set
                {
                    _bl_end = value;
                    OnPropertyChanged("BLEnd");
                }
            }
            public double SigStart 
            { 
                get
                {
                    return _sig_start;
                }
                set
                {
                    _sig_start = value;
                    OnPropertyChanged("SigStart");
                }
            }
            public double SigEnd 
            { 
                get
                {
                    return _sig_end;
                }
                set
                {
                    _sig_end = value;
                    OnPropertyChanged("SigEnd");
                }
            }

            /// <summary>
            /// This is None while no drag is in progress. The window sets it on press and clears it
            /// on release.
            /// </summary>
            public Edge ActiveEdge { get; set; }

            public SeriesCollection SignalCollection { get; set; }

            /// <summary>
            /// Seeds the edges from the time axis. The baseline runs from twice the mean sample
            /// step to a quarter of the largest time, and the signal band runs from half to three
            /// quarters of it. For example, times 0, 1, …, 100 give avg_d 1 and t_end 100, so the
            /// baseline is 2 to 25 and the signal is 50 to 75. With fewer than two times, Zip
            /// yields nothing and Average throws InvalidOperationException.
            /// </summary>
            public SignalSelectionModel(double[] timeArray)
            {
                double avg_d = timeArray.Zip(timeArray.Skip(1), (x, y) => y - x).Average();
                double t_end = timeArray.Max();
                BLStart = 2 * avg_d;
                BLEnd = 0.25 * t_end;
                SigStart = 0.5 * t_end;
                SigEnd = 0.75 * t_end;
                ActiveEdge = Edge.None;
            }

            /// <summary>
            /// Returns NaN while no edge is active, through the fallback in Position.
            /// </summary>
            public double ActivePosition()
            {
                return Position(ActiveEdge);
            }

            /// <summary>
            /// Maps an edge to its current value. None, or any other value, falls through to NaN.
            /// </summary>
            public double Position(Edge edge)
            {
                switch (edge)
                {
                    case Edge.BLStartEdge:
                        return BLStart;
                    case Edge.BLEndEdge:
                        return BLEnd;
                    case Edge.SigStartEdge:
                        return SigStart;
                    case Edge.SigEndEdge:
                        return SigEnd;
                }
                return Double.NaN;
            }

            /// <summary>
            /// Returns the nearest edge that lies strictly less than 2 X units from v, or None if
            /// there is none. With edges at 2, 25, 50 and 75, v = 24 picks BLEndEdge at distance 1,
            /// and v = 30 picks None. When two edges are equally close, the earlier one in the list
            /// wins because the comparison is strict.
            /// </summary>
            public Edge GetClosestEdge(double v)
            {
                Edge closest_edge = Edge.None;
                // Starts far above the 2-unit cutoff, so the first qualifying edge always replaces
                // it.
                double min_distance = 1e10;
                var all_edges = new List<Edge> { Edge.BLStartEdge, Edge.BLEndEdge, Edge.SigStartEdge, Edge.SigEndEdge };
                foreach (Edge e in all_edges)
                {
                    double pos = 0;
                    switch (e)
                    {
                        case Edge.BLStartEdge:
                            pos = BLStart;
                            break;
                        case Edge.BLEndEdge:
                            pos = BLEnd;
                            break;
                        case Edge.SigStartEdge:
                            pos = SigStart;
                            break;
                        case Edge.SigEndEdge:
                            pos = SigEnd;
                            break;
                        default:
                            continue;
                    }
                    double dist = Math.Abs(pos - v);
                    if (dist < min_distance && dist < 2)
                    {
                        closest_edge = e;
                        min_distance = dist;
                    }
                }
                return closest_edge;
            }

            /// <summary>
            /// None must stay distinct from the four edges, because Position and the mouse handlers
            /// treat it as meaning no edge.
            /// </summary>
            public enum Edge
            {
                BLStartEdge,
                BLEndEdge,
                SigStartEdge,
                SigEndEdge,
                None
            }
        }
    }
}
