/*
 * Tests the default ranges of SignalSelection's model over times 0 to 100 and which edge a time
 * selects. The static constructor first forces one load of the nested model class.
 */
using System;
using System.IO;
using System.Linq;
using Dialogs;
using Xunit;
using Edge = Dialogs.SignalSelection.SignalSelectionModel.Edge;

namespace Precognition.Tests
{
    public class SignalSelectionModelTests
    {
        /// <summary>
        /// Mono has no PresentationFramework, so its first load of a class nested in a WPF Window
        /// fails on the Window; the loads after it find the nested class.
        /// </summary>
        static SignalSelectionModelTests()
        {
            try
            {
                Type.GetType("Dialogs.SignalSelection+SignalSelectionModel, Precognition", true);
            }
            catch (FileNotFoundException)
            {
            }
        }

        private static readonly double[] Times = Enumerable.Range(0, 101).Select(t => (double)t).ToArray();

        [Fact]
        public void DefaultRangesFollowTheTimeArray()
        {
            var model = new SignalSelection.SignalSelectionModel(Times);
            // Times 0 to 100 give defaults of 2, 25, 50 and 75, with no active edge and NaN as its
            // position.
            Assert.Equal(new[] { 2.0, 25, 50, 75 }, new[] { model.BLStart, model.BLEnd, model.SigStart, model.SigEnd });
            Assert.Equal(Edge.None, model.ActiveEdge);
            Assert.True(double.IsNaN(model.ActivePosition()));
        }

        [Fact]
        public void ClosestEdgeIsWithinTwoTimeUnits()
        {
            var model = new SignalSelection.SignalSelectionModel(Times);
            // 26.5 is 1.5 from BLEnd, 49 is 1 from SigStart, and 77, exactly 2 from SigEnd, picks
            // none. After SigStart moves to 26, 26.4 is nearer to it than to BLEnd.
            Assert.Equal(Edge.BLEndEdge, model.GetClosestEdge(26.5));
            Assert.Equal(Edge.SigStartEdge, model.GetClosestEdge(49));
            Assert.Equal(Edge.None, model.GetClosestEdge(77));
            model.SigStart = 26;
            Assert.Equal(Edge.SigStartEdge, model.GetClosestEdge(26.4));
        }
    }
}
