/*
 * Turns pattern objects from Contracts.AddInViews into flat lists of Iolite.Pattern segments. Each
 * segment has two vertices plus the rep rate, spot size, speed and a pre-wait time.
 * AV2PatternsAsIolitePatterns is the entry point: for each pattern it first swaps in the host's
 * current copy through UpdatedPattern, then dispatches by Type to the regular or the image-mode
 * converter. Both converters pass the timing arguments to GetTimeBefore, which draws from one
 * static Random. Coord and BoundingRectForPoints separately compute the extent of any points that
 * expose x/y or X/Y members.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace Precognition
{
    public class Helpers
    {
        /// <summary>
        /// One shared Random, so the random waits of one conversion differ.
        /// </summary>
        private static Random rng { get; } = new Random();
        /// <summary>
        /// Coordinates are read through dynamic binding, so CellPoint must have lowercase x and y,
        /// and any other type must have X and Y that Convert.ToSingle accepts. Otherwise binding
        /// fails at run time rather than at compile time.
        /// </summary>
        public static PointF Coord(object pos)
        {
            // System.Windows.Point is ideal, but winforms isn't cross-platform compatible.. so we'll see how System.Drawing.Point works for us
            if (pos is Iolite.CellPoint)
                return new PointF(Convert.ToSingle(((dynamic)pos).x), Convert.ToSingle(((dynamic)pos).y));
            else
                return new PointF(Convert.ToSingle(((dynamic)pos).X), Convert.ToSingle(((dynamic)pos).Y));
        }
        /// <summary>
        /// Finds the extent in a single pass over min and max values. For example, (1,5) and (4,2)
        /// give location (1,2) and size 3 by 3. With no points the bounds keep their infinite start
        /// values, so Location is positive infinity and the sizes come out negative infinity.
        /// </summary>
        public static RectangleF BoundingRectForPoints<T>(IEnumerable<T> positions)
        {
            var minx = Single.PositiveInfinity;
            var miny = Single.PositiveInfinity;
            var maxx = Single.NegativeInfinity;
            var maxy = Single.NegativeInfinity;
            foreach (var pos in positions)
            {
                var p = Helpers.Coord(pos);
                if (p.X < minx)
                    minx = p.X;
                if (p.X > maxx)
                    maxx = p.X;
                if (p.Y < miny)
                    miny = p.Y;
                if (p.Y > maxy)
                    maxy = p.Y;
            }
            return new RectangleF
            {
                Location = new PointF { X = minx, Y = miny },
                Size = new SizeF { Width = (maxx - minx), Height = (maxy - miny) }
            };
        }

        /// <summary>
        /// Mode 1 returns the full parameter, and mode 2 returns a uniform value in [0,
        /// timingParam). For example, a parameter of 2.0 and a draw of 0.25 give 0.5. Any other
        /// mode gives 0. It is called once per segment, so in mode 2 each segment gets its own
        /// draw.
        /// </summary>
        private static double GetTimeBefore(uint timingMode, double timingParam)
        {
            switch (timingMode)
            {
                case 1: // wait full dwell time before
                    return timingParam;
                case 2: // wait random amount of time
                    return rng.NextDouble() * timingParam;
                default: return 0;
            }
        }

        /// <summary>
        /// Looks up the host's current scan with the same Id, so edits made since selection are
        /// used. When no Id matches, First throws; that is caught and the given pattern is returned
        /// unchanged. A null input returns null.
        /// </summary>
        public static Contracts.AddInViews.IPattern UpdatedPattern(Contracts.AddInViews.IPattern pattern)
        {
            if (pattern == null)
                return null;
            try
            {
                return ImagePlanner.Av2HostObject.GetAllPatternScans().First((p) => p.Id == pattern.Id);
            }
            catch (Exception)
            {
                // No-op
            }
            return pattern;
        }

        public static List<Iolite.Pattern> AV2ImagePatternAsIolitePattern(Contracts.AddInViews.IPattern pattern, uint timingMode = 0, double timingParam = 0)
        {
            // Both shot rows and a nonzero imaging scan speed are required. Without them, a
            // MissingImageInfoException naming the pattern is thrown before any output is built.
            if (pattern.AblationPass.ImagingModeInfo.ImagingShotInfo == null || pattern.AblationPass.ImagingModeInfo.ScanSpeed == 0)
            {
                throw new MissingImageInfoException("Image mode info missing for pattern " + pattern.Name + ".");
            }
            List<Iolite.Pattern> ret = new List<Iolite.Pattern>();
            foreach (var row in pattern.AblationPass.ImagingModeInfo.ImagingShotInfo)
            {
                // Each shot row becomes its own pattern. Speed comes from the imaging-mode scan
                // speed, not the pass scan speed. When UseXyr is set, spot size is Xyr.Y and the
                // segment is flagged as a slit.
                Iolite.Pattern p = new Iolite.Pattern(pattern.Name)
                {
                    rep_rate = pattern.AblationPass.RepRate,
                    spot_size = pattern.AblationPass.UseXyr ? pattern.AblationPass.Xyr.Y : (double)pattern.AblationPass.SpotSize,
                    speed = pattern.AblationPass.ImagingModeInfo.ScanSpeed,
                    time_after = 0,
                    time_before = GetTimeBefore(timingMode, timingParam),
                    is_slit = pattern.AblationPass.UseXyr
                };
                // Precedence reads this as (same direction || count even) ? 1 : -1. ret.Count
                // equals the index of the current row, so rows 0, 2 and 4 get +1 and rows 1 and 3
                // get -1 unless all lines scan the same way.
                int reversal = pattern.ScanAllLinesInSameDirecion || ret.Count % 2 == 0 ? 1 : -1;
                var verts = new List<Iolite.CellPoint>();
                // Pushes the start point back and the end point forward by BackOffDistance along
                // the axis this code shifts. For X_PLUS with back-off 10 and y from 100 to 200,
                // reversal +1 gives 90 to 210, while -1 gives 110 to 190. A direction not listed
                // leaves verts empty, so the segment has no vertices.
                switch (pattern.ImageModeScanDirection)
                {
                    case Contracts.AddInViews.ImageModeScanDirection.X_PLUS:
                        verts = new List<Iolite.CellPoint>
                        {
                            new Iolite.CellPoint(row.StartPoint.X, row.StartPoint.Y - reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance),
                            new Iolite.CellPoint(row.EndPoint.X, row.EndPoint.Y + reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance)
                        };
                        break;
                    case Contracts.AddInViews.ImageModeScanDirection.X_MINUS:
                        verts = new List<Iolite.CellPoint>
                        {
                            new Iolite.CellPoint(row.StartPoint.X, row.StartPoint.Y + reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance),
                            new Iolite.CellPoint(row.EndPoint.X, row.EndPoint.Y - reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance)
                        };
                        break;
                    case Contracts.AddInViews.ImageModeScanDirection.Y_PLUS:
                        verts = new List<Iolite.CellPoint>
                        {
                            new Iolite.CellPoint(row.StartPoint.X + reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance, row.StartPoint.Y),
                            new Iolite.CellPoint(row.EndPoint.X - reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance, row.EndPoint.Y)
                        };
                        break;
                    case Contracts.AddInViews.ImageModeScanDirection.Y_MINUS:
                        verts = new List<Iolite.CellPoint>
                        {
                            new Iolite.CellPoint(row.StartPoint.X - reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance, row.StartPoint.Y),
                            new Iolite.CellPoint(row.EndPoint.X + reversal*pattern.AblationPass.ImagingModeInfo.BackOffDistance, row.EndPoint.Y)
                        };
                        break;
                }
                p.vertices = verts.ToArray();
                ret.Add(p);
            }
            return ret;
        }

        public static List<Iolite.Pattern> AV2RegularPatternAsIolitePattern(Contracts.AddInViews.IPattern pattern, uint timingMode = 0, double timingParam = 0)
        {
            var ret = new List<Iolite.Pattern>();
            // Name comes from the argument, but every other field reads the captured pattern;
            // every call passes that same pattern. Speed uses the pass scan speed, and each call
            // draws a fresh time_before.
            Func<Contracts.AddInViews.IPattern, Iolite.Pattern> defaultPattern = (p) =>
            {
                return new Iolite.Pattern(p.Name)
                {
                    rep_rate = pattern.AblationPass.RepRate,
                    spot_size = pattern.AblationPass.UseXyr ? pattern.AblationPass.Xyr.Y : (double)pattern.AblationPass.SpotSize,
                    speed = pattern.AblationPass.ScanSpeed,
                    time_after = 0,
                    time_before = GetTimeBefore(timingMode, timingParam),
                    is_slit = pattern.AblationPass.UseXyr
                };
            };
            switch (pattern.Type)
            {
                // LINE and PERIMETER_LINE vertices are grouped by index/2, so vertices 0 and 1
                // form the first segment and 2 and 3 the second.
                case Contracts.AddInViews.PatternType.LINE:
                case Contracts.AddInViews.PatternType.PERIMETER_LINE:
                    // Individual lines within a grouped regular pattern can also be moved/resized etc
                    foreach (var lineGrp in pattern.Vertices.Select((elem, index) => new { elem, index }).GroupBy(x => x.index / 2))
                    {
                        var p = defaultPattern(pattern);
                        var verts = new List<Iolite.CellPoint>
                    {
                        new Iolite.CellPoint(lineGrp.ElementAt(0).elem.X, lineGrp.ElementAt(0).elem.Y),
                        new Iolite.CellPoint(lineGrp.ElementAt(1).elem.X, lineGrp.ElementAt(1).elem.Y)
                    };
                        p.vertices = verts.ToArray();
                        ret.Add(p);
                    }
                    break;
                case Contracts.AddInViews.PatternType.POINT:
                    // Walks the vertices in triples and uses only the first two of each. For
                    // example, six vertices give segments (0,1) and (3,4), and vertices 2 and 5
                    // are not read.
                    for (int i = 0; i < pattern.Vertices.Count; i += 3)
                    {
                        var p = defaultPattern(pattern);
                        var verts = new List<Iolite.CellPoint>
                    {
                        new Iolite.CellPoint(pattern.Vertices[i].X, pattern.Vertices[i].Y),
                        new Iolite.CellPoint(pattern.Vertices[i+1].X, pattern.Vertices[i+1].Y)
                    };
                        p.vertices = verts.ToArray();
                        ret.Add(p);
                    }
                    break;
                case Contracts.AddInViews.PatternType.FREEHAND:
                    // Chains consecutive vertices with overlap, so n vertices give n-1 segments
                    // and fewer than two give none.
                    for (int i = 1; i < pattern.Vertices.Count; i++)
                    {
                        var p = defaultPattern(pattern);
                        var verts = new List<Iolite.CellPoint>
                    {
                        new Iolite.CellPoint(pattern.Vertices[i-1].X, pattern.Vertices[i-1].Y),
                        new Iolite.CellPoint(pattern.Vertices[i].X, pattern.Vertices[i].Y)
                    };
                        p.vertices = verts.ToArray();
                        ret.Add(p);
                    }
                    break;
            }
            // Pattern types not handled above return an empty list.
            return ret;
        }

        public static List<Iolite.Pattern> AV2PatternsAsIolitePatterns(List<Contracts.AddInViews.IPattern> patterns, uint timingMode = 0, double timingParam = 0)
        {
            var ret = new List<Iolite.Pattern>();
            foreach (var pattern in patterns)
            {
                // The refreshed copy decides both the type used for dispatch and the geometry that
                // is converted.
                var updated = Helpers.UpdatedPattern(pattern);

                switch (updated.Type)
                {
                    case Contracts.AddInViews.PatternType.LINE:
                    case Contracts.AddInViews.PatternType.POINT:
                    case Contracts.AddInViews.PatternType.FREEHAND:
                    case Contracts.AddInViews.PatternType.PERIMETER_LINE:
                        ret.AddRange(Helpers.AV2RegularPatternAsIolitePattern(updated, timingMode, timingParam));
                        break;
                    case Contracts.AddInViews.PatternType.IMAGE_MODE:
                    case Contracts.AddInViews.PatternType.IMAGE_MODE_LINE:
                    case Contracts.AddInViews.PatternType.IMAGE_MODE_POINT:
                        ret.AddRange(Helpers.AV2ImagePatternAsIolitePattern(updated, timingMode, timingParam));
                        break;
                    // Unrecognised types are skipped and add nothing to the combined list.
                    default: break;
                }
            }
            return ret;
        }
    }
}
