// Stand-in for the host program (AV2) that loads the Precognition add-in: it holds a few laser
// patterns, initializes the add-in, shows its UI in a window and shuts it down on close.
using System;
using System.Collections.Generic;
using System.Windows;
using Contracts.AddInViews;
using Precognition;

namespace AV2Host
{
    /// <summary>
    /// The host's patterns, as the add-in reads them.
    /// </summary>
    public class HostObject : IHostObject
    {
        private readonly List<IPattern> _patterns = new List<IPattern>
        {
            new Pattern
            {
                Id = 1, Name = "Lines", Type = PatternType.LINE,
                Vertices = { new Point2D(0, 0), new Point2D(100, 0), new Point2D(0, 50), new Point2D(100, 50) },
                AblationPass = { RepRate = 20, SpotSize = 10, ScanSpeed = 40 }
            },
            new Pattern
            {
                Id = 2, Name = "Freehand", Type = PatternType.FREEHAND,
                Vertices = { new Point2D(0, 100), new Point2D(30, 140), new Point2D(80, 120) },
                AblationPass = { RepRate = 20, SpotSize = 5, ScanSpeed = 20 }
            },
            new Pattern
            {
                Id = 3, Name = "Image", Type = PatternType.IMAGE_MODE, ImageModeScanDirection = ImageModeScanDirection.X_PLUS,
                AblationPass =
                {
                    RepRate = 100, SpotSize = 5,
                    ImagingModeInfo =
                    {
                        ScanSpeed = 50, BackOffDistance = 5,
                        ImagingShotInfo = new List<ImagingShotInfo>
                        {
                            new ImagingShotInfo { StartPoint = new Point2D(200, 0), EndPoint = new Point2D(200, 100) },
                            new ImagingShotInfo { StartPoint = new Point2D(205, 100), EndPoint = new Point2D(205, 0) },
                            new ImagingShotInfo { StartPoint = new Point2D(210, 0), EndPoint = new Point2D(210, 100) }
                        }
                    }
                }
            }
        };

        public IList<IPattern> GetAllPatternScans()
        {
            return _patterns;
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var addIn = new ImagePlanner();
            addIn.Initialize(new HostObject());
            var window = new Window { Title = addIn.GetUiNames()[0], Content = addIn.GetAddInUis()[0], Width = 1000, Height = 600 };
            window.Closed += (sender, e) => addIn.Shutdown();
            app.Run(window);
        }
    }
}
