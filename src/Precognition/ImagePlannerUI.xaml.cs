/*
 * Drives the add-in's panel in three steps. Instance_InitializeEvent lists ImagePlanner's host
 * patterns, so outside debug mode that host object must be set first. The load button reads a .csv
 * or .nc file and lets SignalSelection mark baseline and signal ranges on its summed beam. It then
 * fills AnalyteGrid from the statistics of those ranges. The convert button turns the selected
 * patterns into segments through Helpers and shows them with their extent.
 */
using Dialogs;
using Microsoft.Win32;
using Precognition.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IAV = Contracts.AddInViews;

namespace Precognition
{
    /// <summary>
    /// The add-in's main UI: the host's patterns, their conversion to imaging segments, and the
    /// analyte settings read from a mass spectrometer data file.
    /// </summary>
    public partial class ImagePlannerUI : UserControl, IAddin
    {
        /// <summary>
        /// The parameter of the timing mode, bound to its text box.
        /// </summary>
        public double TimingParam { get; set; }

        public ImagePlannerUI()
        {
            InitializeComponent();
            // Makes this control the binding source of TimingParamBox. TimingParam raises no
            // change notice, so a value set from code after binding does not show in the box.
            TimingParamBox.DataContext = this;
        }

        public bool LoadAddin
        {
            get { return true; }
        }

        public UserControl GetUserControl()
        {
            return this;
        }

        /// <summary>
        /// Lists the host's patterns, unless no host is attached.
        /// </summary>
        public void Instance_InitializeEvent()
        {
            if (!ImagePlanner.IsInDebugMode)
            {
                PatternList.ItemsSource = ImagePlanner.Av2HostObject.GetAllPatternScans();
            }
        }

        public void Instance_ShutdownEvent()
        {
            PatternList.ItemsSource = null;
            AnalyteGrid.ItemsSource = null;
            SegmentGrid.ItemsSource = null;
            ExtentText.Text = "";
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Data files (*.csv;*.nc)|*.csv;*.nc" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            var file = new MassSpecFile(dialog.FileName);
            var selection = new SignalSelection(file.TotalBeam(), file.Data["Time"]);
            if (selection.ShowDialog() != true)
            {
                return;
            }
            var model = selection.Model;
            // This must run before the grid is built, because it fills the BaselineStats and
            // PeakStats that each row reads. Each dwell-time key must also be a key of both.
            file.CalculateStats(model.BLStart, model.BLEnd, model.SigStart, model.SigEnd);
            // Flicker is twoSD over the peak mean: 70.7 over 125 gives about 0.57. A zero peak
            // mean gives infinity or NaN.
            AnalyteGrid.ItemsSource = file.DwellTimes.Keys.Select(c => new AnalyteData
            {
                Name = c,
                Dwell = file.DwellTimes[c],
                Settle = file.SettleTime,
                BackgroundCounts = file.BaselineStats[c].mean,
                PeakCounts = file.PeakStats[c].mean,
                Flicker = file.PeakStats[c].twoSD / file.PeakStats[c].mean
            }).ToList();
        }

        private void ConvertButton_Click(object sender, RoutedEventArgs e)
        {
            List<Iolite.Pattern> segments;
            try
            {
                segments = Helpers.AV2PatternsAsIolitePatterns(PatternList.SelectedItems.Cast<IAV.IPattern>().ToList(),
                    (uint)TimingModeBox.SelectedIndex, TimingParam);
            }
            catch (MissingImageInfoException ex)
            {
                // On failure the segment grid and extent keep what the last successful conversion
                // showed.
                MessageBox.Show(ex.Message);
                return;
            }
            SegmentGrid.ItemsSource = segments.Select(s => new
            {
                Name = s.name,
                Start = s.vertices[0].x + ", " + s.vertices[0].y,
                End = s.vertices[1].x + ", " + s.vertices[1].y,
                Speed = s.speed,
                SpotSize = s.spot_size,
                TimeBefore = s.time_before
            }).ToList();
            // Spans every vertex of every segment. For example, points (1,5), (4,2) and (2,3) give
            // x 1, y 2, width 3 and height 3.
            ExtentText.Text = "Extent: " + Helpers.BoundingRectForPoints(segments.SelectMany(s => s.vertices));
        }
    }
}
