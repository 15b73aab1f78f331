/*
 * Checks that MassSpecFile reads Thermo and Agilent CSV files and a PerkinElmer NetCDF file into
 * named columns, dwell times, settle time and a summed beam. It also checks that CalculateStats
 * covers the samples inside each chosen range. Agilent files are read from a throwaway temporary
 * folder, with and without the acquisition method beside them.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Precognition.Tests
{
    public class MassSpecFileTests
    {
        private static string DataFile(string name)
        {
            // Sample files are found next to the test assembly, so the build must copy them into a
            // Data folder there.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        [Fact]
        public void ReadsThermoFile()
        {
            var file = new MassSpecFile(DataFile("thermo.csv"));
            Assert.Equal(InstrumentType.Thermo, file.MassSpecType);
            Assert.Equal(new[] { "Li71", "Na23", "Time", "TotalBeam" }, file.Data.Keys.OrderBy(k => k));
            Assert.Equal(0.01, file.DwellTimes["Li71"]);
            Assert.Equal(0.02, file.DwellTimes["Na23"]);
            Assert.Equal(new[] { 0, 0.05, 0.1, 0.15, 0.2 }, file.Data["Time"]);
            Assert.Equal(new[] { 110.0, 150, 170, 230, 300 }, file.TotalBeam());
            Assert.Equal(0.01, file.SettleTime, 9);
        }

        /// <summary>
        /// The reader finds AcqMethod.xml by replacing the file name after a backslash, so both
        /// files are copied under names that hold one, as in a Windows path. Mono's XDocument.Load
        /// reads that backslash as a slash, so the method also lies in a folder named run.
        /// </summary>
        private static MassSpecFile ReadAgilent(bool withMethod)
        {
            // A random folder per call keeps repeated or parallel runs from clashing over the
            // copied names.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.Copy(DataFile("agilent.csv"), Path.Combine(dir, "run\\agilent.csv"));
            if (withMethod)
            {
                File.Copy(DataFile("AcqMethod.xml"), Path.Combine(dir, "run\\AcqMethod.xml"));
                Directory.CreateDirectory(Path.Combine(dir, "run"));
                File.Copy(DataFile("AcqMethod.xml"), Path.Combine(dir, "run", "AcqMethod.xml"));
            }
            try
            {
                // The constructor must read everything it needs, AcqMethod.xml included, before it
                // returns, because the finally block deletes the folder before the test sees the
                // object.
                return new MassSpecFile(Path.Combine(dir, "run\\agilent.csv"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ReadsAgilentFileWithDwellTimesFromItsMethod()
        {
            var file = ReadAgilent(true);
            Assert.Equal(InstrumentType.Agilent, file.MassSpecType);
            Assert.Equal(new[] { "Li7", "Na23", "Time", "TotalBeam" }, file.Data.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 0, 0.05, 0.1, 0.15 }, file.Data["Time"]);
            Assert.Equal(new[] { 100.0, 120, 110, 130 }, file.Data["Li7"]);
            Assert.Equal(0.01, file.DwellTimes["Li7"]);
            Assert.Equal(0.02, file.DwellTimes["Na23"]);
            // TotalBeam adds Li7 and Na23 per scan, so Na23 here reads 10, 30, 60 and 100.
            Assert.Equal(new[] { 110.0, 150, 170, 230 }, file.TotalBeam());
        }

        [Fact]
        public void AgilentDwellTimesWithoutMethodComeFromTheSmallestCountStep()
        {
            var file = ReadAgilent(false);
            Assert.Equal(0.1, file.DwellTimes["Li7"]);
            Assert.Equal(0.05, file.DwellTimes["Na23"]);
        }

        /// <summary>
        /// pe.nc was made with ncgen: masses 6.9 and 23.1, three scans 0.05 apart, intensities
        /// 1 to 6 scan-major, sampling times 0.01 and 0.02.
        /// </summary>
        [Fact]
        public void ReadsPerkinElmerNetCdfFile()
        {
            var file = new MassSpecFile(DataFile("pe.nc"));
            Assert.Equal(InstrumentType.PerkinElmer, file.MassSpecType);
            Assert.Equal(new[] { 0, 0.05, 0.1 }, file.Data["Time"]);
            // Scan-major order alternates the two masses, so 1, 3, 5 go to the first and 2, 4, 6
            // to the second. The channels are named by rounded mass: 6.9 becomes m7 and 23.1
            // becomes m23.
            Assert.Equal(new[] { 1.0, 3, 5 }, file.Data["m7"]);
            Assert.Equal(new[] { 2.0, 4, 6 }, file.Data["m23"]);
            // The summed beam is 1+2, 3+4 and 5+6.
            Assert.Equal(new[] { 3.0, 7, 11 }, file.TotalBeam());
            Assert.Equal(0.01, file.DwellTimes["m7"]);
            Assert.Equal(0.02, file.DwellTimes["m23"]);
            Assert.Equal(0.01, file.SettleTime, 9);
        }

        [Fact]
        public void StatsOfEachRangeCoverTheSamplesWithin()
        {
            var file = new MassSpecFile(DataFile("thermo.csv"));
            // Bounds are inclusive: of the five samples at 0 to 0.2, the baseline 0 to 0.1 holds
            // three and the peak 0.15 to 0.2 holds two.
            file.CalculateStats(0, 0.1, 0.15, 0.2);
            var baseline = file.BaselineStats["Li71"];
            Assert.Equal(110, baseline.mean, 9);
            Assert.Equal(20, baseline.twoSD, 9);
            Assert.Equal(3, baseline.N);
            var peak = file.PeakStats["Na23"];
            Assert.Equal(125, peak.mean, 9);
            // twoSD is twice the standard deviation, so this expects a variance of 1250.
            Assert.Equal(2 * Math.Sqrt(1250), peak.twoSD, 9);
            Assert.Equal(2, peak.N);
        }
    }
}
