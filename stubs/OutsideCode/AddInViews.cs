// Stand-in for the host's add-in contract (Contracts.AddInViews), which is served nowhere:
// only the members that Precognition calls, as plain types a host or a test can fill.
using System.Collections.Generic;
using System.Windows;

namespace Contracts.AddInViews
{
    /// <summary>
    /// What the host calls on a WPF add-in.
    /// </summary>
    public interface IWpfAddIn
    {
        IList<FrameworkElement> GetAddInUis();
        IList<string> GetUiNames();
        void Initialize(IHostObject hostObj);
        void Shutdown();
    }

    /// <summary>
    /// What the add-in calls on the host.
    /// </summary>
    public interface IHostObject
    {
        IList<IPattern> GetAllPatternScans();
    }

    public enum PatternType { LINE, POINT, FREEHAND, PERIMETER_LINE, IMAGE_MODE, IMAGE_MODE_LINE, IMAGE_MODE_POINT }

    public enum ImageModeScanDirection { X_PLUS, X_MINUS, Y_PLUS, Y_MINUS }

    /// <summary>
    /// A laser pattern of the host.
    /// </summary>
    public interface IPattern
    {
        int Id { get; }
        string Name { get; }
        PatternType Type { get; }
        IList<Point2D> Vertices { get; }
        bool ScanAllLinesInSameDirecion { get; }
        ImageModeScanDirection ImageModeScanDirection { get; }
        AblationPass AblationPass { get; }
    }

    public class Pattern : IPattern
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public PatternType Type { get; set; }
        public IList<Point2D> Vertices { get; set; } = new List<Point2D>();
        public bool ScanAllLinesInSameDirecion { get; set; }
        public ImageModeScanDirection ImageModeScanDirection { get; set; }
        public AblationPass AblationPass { get; set; } = new AblationPass();
    }

    public class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// The laser settings of a pattern.
    /// </summary>
    public class AblationPass
    {
        public double RepRate { get; set; }
        public bool UseXyr { get; set; }
        public Point2D Xyr { get; set; }
        public int SpotSize { get; set; }
        public double ScanSpeed { get; set; }
        public ImagingModeInfo ImagingModeInfo { get; set; } = new ImagingModeInfo();
    }

    /// <summary>
    /// The rows of an image mode pattern.
    /// </summary>
    public class ImagingModeInfo
    {
        public IList<ImagingShotInfo> ImagingShotInfo { get; set; }
        public double ScanSpeed { get; set; }
        public double BackOffDistance { get; set; }
    }

    public class ImagingShotInfo
    {
        public Point2D StartPoint { get; set; }
        public Point2D EndPoint { get; set; }
    }
}
