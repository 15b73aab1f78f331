/*
 * Checks how Helpers turns host patterns into two-vertex segments. It covers LINE, POINT and
 * FREEHAND vertex lists with the pass's settings, and image mode rows with back-off and direction.
 * It also covers the exception for incomplete image info and the bounding rectangle of cell
 * points.
 */
using System.Collections.Generic;
using System.Linq;
using Contracts.AddInViews;
using Precognition;
using Xunit;

namespace Precognition.Tests
{
    public class PatternConversionTests
    {
        private static Pattern Regular(PatternType type, int count)
        {
            var pattern = new Pattern
            {
                Name = "p",
                Type = type,
                AblationPass = { RepRate = 20, SpotSize = 10, ScanSpeed = 40, UseXyr = true, Xyr = new Point2D(3, 7) }
            };
            for (int i = 0; i < count; i++)
            {
                // Vertex i sits at (i, 10i), so a segment's x values are the indexes of the
                // vertices it took.
                pattern.Vertices.Add(new Point2D(i, 10 * i));
            }
            return pattern;
        }

        private static double[][] Segments(List<Iolite.Pattern> segments)
        {
            return segments.Select(s => s.vertices.Select(v => v.x).ToArray()).ToArray();
        }

        [Fact]
        public void RegularPatternsBecomeSegmentsWithTheAblationSettings()
        {
            var lines = Helpers.AV2RegularPatternAsIolitePattern(Regular(PatternType.LINE, 4), 1, 2.5);
            // Four LINE vertices pair as 0–1 and 2–3, leaving no segment from 1 to 2.
            Assert.Equal(new[] { new[] { 0.0, 1 }, new[] { 2.0, 3 } }, Segments(lines));
            Assert.Equal(30, lines[1].vertices[1].y);
            Assert.All(lines, s =>
            {
                Assert.Equal(20, s.rep_rate);
                // Spot size is Xyr's Y of 7, not SpotSize 10, because UseXyr is set.
                Assert.Equal(7, s.spot_size);
                Assert.Equal(40, s.speed);
                // time_before is the third argument, 2.5. The POINT call below omits it and gets
                // 0.
                Assert.Equal(2.5, s.time_before);
                Assert.True(s.is_slit);
            });

            var points = Helpers.AV2RegularPatternAsIolitePattern(Regular(PatternType.POINT, 6));
            // Six POINT vertices give segments starting at vertices 0 and 3, each ending at the
            // next vertex, so vertices 2 and 5 are used by neither.
            Assert.Equal(new[] { new[] { 0.0, 1 }, new[] { 3.0, 4 } }, Segments(points));
            Assert.Equal(0, points[0].time_before);

            var freehand = Helpers.AV2RegularPatternAsIolitePattern(Regular(PatternType.FREEHAND, 3));
            // FREEHAND chains neighbours, so vertex 1 ends one segment and starts the next.
            Assert.Equal(new[] { new[] { 0.0, 1 }, new[] { 1.0, 2 } }, Segments(freehand));
        }

        /// <summary>
        /// Builds three rows at y 0, 1 and 2, each from x 0 to 10, with back-off 2. Only
        /// ImagingModeInfo sets a scan speed; AblationPass.ScanSpeed stays 0.
        /// </summary>
        private static Pattern Image(bool sameDirection)
        {
            return new Pattern
            {
                Name = "image",
                Type = PatternType.IMAGE_MODE,
                ImageModeScanDirection = ImageModeScanDirection.Y_PLUS,
                ScanAllLinesInSameDirecion = sameDirection,
                AblationPass =
                {
                    SpotSize = 5,
                    ImagingModeInfo =
                    {
                        ScanSpeed = 50,
                        BackOffDistance = 2,
                        ImagingShotInfo = Enumerable.Range(0, 3).Select(r => new ImagingShotInfo
                        {
                            StartPoint = new Point2D(0, r),
                            EndPoint = new Point2D(10, r)
                        }).ToList()
                    }
                }
            };
        }

        [Fact]
        public void ImageRowsBackOffAndAlternateUnlessAllRunOneWay()
        {
            var rows = Helpers.AV2ImagePatternAsIolitePattern(Image(false));
            // With back-off 2, the first and third rows shrink to 2–8 while the middle one widens
            // to −2–12. With all rows one way, each becomes 2–8.
            Assert.Equal(new[] { new[] { 2.0, 8 }, new[] { -2.0, 12 }, new[] { 2.0, 8 } }, Segments(rows));
            Assert.Equal(new[] { 0.0, 1, 2 }, rows.Select(s => s.vertices[0].y));
            Assert.All(rows, s => Assert.Equal(50, s.speed));

            var oneWay = Helpers.AV2ImagePatternAsIolitePattern(Image(true));
            Assert.All(Segments(oneWay), s => Assert.Equal(new[] { 2.0, 8 }, s));
        }

        [Fact]
        public void ImagePatternWithoutImageInfoThrows()
        {
            var pattern = Image(false);
            pattern.AblationPass.ImagingModeInfo.ImagingShotInfo = null;
            Assert.Throws<MissingImageInfoException>(() => Helpers.AV2ImagePatternAsIolitePattern(pattern));

            pattern = Image(false);
            pattern.AblationPass.ImagingModeInfo.ScanSpeed = 0;
            // A zero scan speed counts as missing image info, just as a null row list does.
            Assert.Throws<MissingImageInfoException>(() => Helpers.AV2ImagePatternAsIolitePattern(pattern));
        }

        [Fact]
        public void BoundingRectSpansAllCellPoints()
        {
            var rect = Helpers.BoundingRectForPoints(new[] { new Iolite.CellPoint(1, 5), new Iolite.CellPoint(4, 2), new Iolite.CellPoint(2, 3) });
            Assert.Equal(new System.Drawing.RectangleF(1, 2, 3, 3), rect);
        }
    }
}
