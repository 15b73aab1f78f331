using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CsvHelper;
using CsvHelper.Configuration;

namespace Precognition
{
    /// <summary>
    /// Maintain the results of reading ion counter data and the dwell times of each channel
    /// </summary>
    class MassSpecFile
    {
        public InstrumentType MassSpecType { get; set; }
        /// <summary>
        /// twoSD holds twice the standard deviation, with N samples behind the mean.
        /// </summary>
        public struct SignalStats {
            public double mean;
            public double twoSD;
            public int N;
        };
        public Dictionary<string, double[]> Data{ get; set; }
        public Dictionary<string, SignalStats> BaselineStats{ get; set; }
        public Dictionary<string, SignalStats> PeakStats{ get; set; }
        public Dictionary<string, double> DwellTimes { get; set; }
        public Dictionary<string, double> MinDiffs { get; set; }
        public double SettleTime { get; set; }

        //File type is read from the first line of the provided file
        public MassSpecFile(string file_path)
        {
            Data = new Dictionary<string, double[]>();
            DwellTimes = new Dictionary<string, double>();
            MinDiffs = new Dictionary<string, double>();
            BaselineStats = new Dictionary<string, SignalStats>();
            PeakStats = new Dictionary<string, SignalStats>();

            //PENetCDF
            if (file_path.ToLower().EndsWith("nc"))
            {
                ReadPENetCDF(file_path);
            }
            else
            {
                string firstLine = File.ReadLines(file_path).First();
                //Thermo ICapRQ
                if (Regex.IsMatch(firstLine, "(.+:.+);"))
                {
                    ReadThermo(file_path);
                }
                //Agilent ICPMSMassHunter
                else if (Regex.IsMatch(firstLine, "([A-Z]:.+).d"))
                {
                    ReadAgilent(file_path);
                }
            }

            double totalDwellTime = DwellTimes.Values.Sum();
            double numChannels = DwellTimes.Count;
            // Interval between consecutive timestamps; every reader must fill Data["Time"] before
            // this point, and at least two samples are needed or the median index fails.
            List<double> timeDiffs = Data["Time"].Zip(Data["Time"].Skip(1), (a, b) => b - a).ToList();
            timeDiffs.Sort();
            // Upper median of the sorted intervals, so a few long gaps or pauses do not distort
            // it; for 4 intervals the element at index 2 is used.
            double medianDiff = timeDiffs[timeDiffs.Count / 2];
            // Per-channel settle time is the part of one sweep not spent dwelling, shared evenly;
            // with a 0.05 interval, 0.03 total dwell and 2 channels this gives 0.01. With no dwell
            // times, numChannels is zero and the result is infinite or NaN.
            SettleTime = (medianDiff - totalDwellTime) / numChannels;
        }
        ///<summary>We anticipate that the timestamps in the data being read are in milliseconds, 
        ///but we may need to check for this in the future
        ///</summary>
        public void ReadPENetCDF(string file_path)
        {
            MassSpecType = InstrumentType.PerkinElmer;
            // Open dataset read-only and output some properties; it is disposed when this method
            // returns, which releases the file
            using var ds = Microsoft.Research.Science.Data.DataSet.Open(Microsoft.Research.Science.Data.DataSetUri.Create("msds:nc?file=" + file_path));
            Console.WriteLine("Using NetCDF: " + ds.GetType() + ds);
            var masses = new List<string>();
            // Retrieve all masses from the file and
            // accumulate 2d intensities over them
            var doubleMasses = (double[,])ds["group_masses"].GetData();
            // Length of a 2D array counts every element, so this is the number of masses only
            // while group_masses holds a single row.
            var numMasses = doubleMasses.Length;
            foreach (double m in doubleMasses)
            {
                // Masses are rounded to whole numbers for the channel name, so two masses that
                // round alike share one key and the later one overwrites the earlier.
                masses.Add("m" + Convert.ToString(Math.Round(m)));
            }
            // Retrieve data from file to assemble Time,
            // then add to dict
            var timestamps = (double[])ds["scan_acquisition_time"].GetData();
            Data["Time"] = timestamps;
            // Get intensities and create an array to avoid
            // continually traversing dict. 
            var data = (double[])ds["intensity_values"].GetData();
            var intensities = new double[timestamps.Length, numMasses];
            var totalBeam = new double[timestamps.Length];

            // these intensities are at each mass (one-to-one
            // with global masses list) per scan (dictated by
            // timestamps)
            for (int s = 0; s < timestamps.Length; s++)
            {
                for (int m = 0; m < numMasses; m++)
                {
                    // intensity_values is flat and scan-major: scan s occupies indices s*numMasses
                    // to s*numMasses+numMasses-1, so with 3 masses scan 2 starts at index 6.
                    intensities[s, m] = data[(s * numMasses) + m];
                    totalBeam[s] += data[(s * numMasses) + m];
                }
            }
            // For each mass, assign its data to an array in the
            // dict, corresponding with the timestamps data
            for (int mComponent = 0; mComponent < masses.Count(); mComponent++)
            {
                Console.WriteLine("Processing array for {0}", masses[mComponent]);
                Data[masses[mComponent]] = Enumerable.Range(0, intensities.GetLength(0)).Select(x => intensities[x, mComponent]).ToArray();
            }

            Data["TotalBeam"] = totalBeam;

            var dwellArray = (double[,])ds["group_sampling_times"].GetData();
            for (int s = 0; s < masses.Count; s++)
            {
                Console.WriteLine("Processing dwell times for {0}", masses[s]);
                // Only the first row of group_sampling_times is read, matching the single-row
                // assumption for the masses.
                DwellTimes[masses[s]] = dwellArray[0, s];
            }
        }

        ///<summary>
        ///Read thermo comma separated value (CSV) file and store counts 
        ///from each time frame for each isotope
        ///<br/>
        ///Track the minimum difference in timestamps as the minimum
        ///possible dwell time
        ///<br/>
        ///Track the length of the instrument dead time
        ///</summary>
        ///<param name="file_path">Thermo CSV file path</param>
        public void ReadThermo(string file_path)
        {
            Console.WriteLine("File is Thermo");
            MassSpecType = InstrumentType.Thermo;
            var config = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
            {
                PrepareHeaderForMatch = args => Regex.Replace(args.Header, @"\s|\[|\]", string.Empty),
                ShouldSkipRecord = args => (args.Record.Count() < 2) || (args.Record[0] == "" && !args.Record[1].Contains("dwell")),
            };
            using (var sr = new StreamReader(file_path))
            using (var reader = new CsvReader(sr, config))
            {
                reader.Read();
                reader.ReadHeader();
                var records = reader.GetRecords<dynamic>().ToList();
                // Arrays hold the time-frame records only; the dwell footer has an empty Time.
                int frames = records.Count(r => ((IDictionary<string, object>)r)["Time"].ToString() != "");
                for (int f = 0; f < reader.HeaderRecord.Count(); f++)
                {
                    if (reader.HeaderRecord[f] != "")
                    {
                        // Keys are stripped the same way as in PrepareHeaderForMatch so that they
                        // match the record keys used below.
                        Data[Regex.Replace(reader.HeaderRecord[f], @"\s|\[|\]", string.Empty)] = new double[frames];
                    }
                }
                double[] totalBeam = new double[frames];
                for (int t = 0; t < records.Count(); t++)
                {
                    //push ExpandoObject into IDictionary<string, object>
                    var rec = (IDictionary<string, object>)records[t];
                    var keys = rec.Keys.ToList();
                    // A row with an empty Time field whose second field mentions dwell carries the
                    // per-channel settings as key=value pairs separated by semicolons.
                    if (rec["Time"].ToString() == "" && rec[keys[1]].ToString().Contains("dwell")) //reached end of timeframe records
                    {
                        foreach (string i in keys)
                        {
                            string[] pairs = rec[i].ToString().Split(';');
                            foreach (string p in pairs)
                            {
                                //Type: quad; 
                                //External start trigger: TTLstart_TTL_H; 
                                //Dwell time: 0.005 ms; 
                                //Number of scans: 12001;
                                var key = p.Split('=')[0];
                                // The match is exact and case-sensitive, so only a key written
                                // exactly as "dwell time" is picked up.
                                if (key == "dwell time")
                                {
                                    DwellTimes[i] = Convert.ToDouble(p.Split('=')[1]);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < rec.Keys.Count(); k++)
                        {
                            string key = keys[k];
                            if (key != "")
                            {
                                double counts = Convert.ToDouble(rec[key]);
                                Data[key][t] = counts;
                                //total beam doesn't have measured counts, only cumulative time
                                if (!key.Contains("Time"))
                                {
                                    totalBeam[t] += counts;
                                    //Start of a channel is the end of the previous
                                    double tDiff = t > 0 ? Math.Abs(Data[key][t] - Data[key][t - 1]) : 0.0;
                                    // The first row only seeds infinity, since tDiff is 0 there;
                                    // afterwards only positive steps smaller than the current
                                    // value replace it.
                                    if (MinDiffs.ContainsKey(key) && tDiff > 0 && tDiff < MinDiffs[key])
                                    {
                                        MinDiffs[key] = tDiff;
                                    }
                                    else if (!MinDiffs.ContainsKey(key))
                                    {
                                        MinDiffs[key] = double.PositiveInfinity;
                                    }
                                }
                            }
                        }
                    }
                }
                Data["TotalBeam"] = totalBeam;
            }
        }
        public void ReadAgilent(string file_path)
        {
            Console.WriteLine("File is Agilent");
            MassSpecType = InstrumentType.Agilent;
            var config = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
            {
                PrepareHeaderForMatch = args => Regex.Replace(args.Header, @"\s|\[|\]", string.Empty),
                ShouldSkipRecord = args => (args.Record.Count() < 2) || args.Record[0].StartsWith("Intensity"),
            };
            using (var sr = new StreamReader(file_path))
            using (var reader = new CsvReader(sr, config))
            {
                reader.Read();
                reader.ReadHeader();
                var records = reader.GetRecords<dynamic>().ToList();
                for (int f = 0; f < reader.HeaderRecord.Count(); f++)
                {
                    // Keys are stripped the same way as in PrepareHeaderForMatch so that they
                    // match the record keys used below.
                    Data[Regex.Replace(reader.HeaderRecord[f], @"\s|\[|\]", string.Empty)] = new double[records.Count()];
                }
                double[] totalBeam = new double[records.Count()];
                for (int t = 0; t < records.Count(); t++)
                {
                    //push ExpandoObject into IDictionary<string, object>
                    var rec = (IDictionary<string, object>)records[t];
                    var keys = rec.Keys.ToList();
                    for (int k = 0; k < rec.Keys.Count(); k++)
                    {
                        string key = keys[k];
                        double counts = Convert.ToDouble(rec[key]);
                        Data[key][t] = counts;
                        //total beam doesn't have measured counts, only cumulative time
                        if (!key.Contains("Time"))
                        {
                            totalBeam[t] += counts;
                            //Start of a channel is the end of the previous
                            double tDiff = t > 0 ? Math.Abs(Data[key][t] - Data[key][t - 1]) : 0.0;
                            //if signal is above 0
                            if (MinDiffs.ContainsKey(key) && tDiff > 0 && tDiff < MinDiffs[key])
                            {
                                MinDiffs[key] = tDiff;
                            }
                            else if (!MinDiffs.ContainsKey(key))
                            {
                                MinDiffs[key] = double.PositiveInfinity;
                            }
                        }
                    }
                }
                Data["TotalBeam"] = totalBeam;

                // The stripped Agilent time column is renamed to the common "Time" key that the
                // constructor and TotalBeam expect.
                Data["Time"] = Data["TimeSec"];
                Data.Remove("TimeSec");
            }

            //Acquisition Method file sits in the same folder as the data file (AcqMethod.xml)
            string acqMethodFile = Regex.Replace(file_path, @"\\([\w,\s-]+\.[A-Za-z]{3})$", @"\AcqMethod.xml");
            if (File.Exists(acqMethodFile))
            {
                //check for a selected mass stored in channel name
                bool foundSelectedMass = false;
                foreach (string key in Data.Keys)
                {
                    // A channel name containing "->" shows the method recorded a selected mass, so
                    // the dwell lookup keys must be built in that same form.
                    if (key.Contains("->"))
                    {
                        foundSelectedMass = true;
                    }
                }
                Dictionary<string, double> dwellDct = new Dictionary<string, double>();
                string ns = "{Acquisition}";
                var xdoc = XDocument.Load(acqMethodFile);
                foreach (var group in xdoc.Element(ns + "AcquisitionDataSet").Elements(ns + "IcpmsElement"))
                {
                    string element = (string)group.Element(ns + "ElementName");
                    string mass = (string)group.Element(ns + "MZ");
                    //Selected only
                    string selectedMass = "";
                    if (foundSelectedMass)
                    {
                        selectedMass = (string)group.Element(ns + "SelectedMZ");
                    }
                    string integration = (string)group.Element(ns + "IntegrationTime");
                    if (foundSelectedMass)
                    {
                        // Key format is element, selected mass, "->", then mass, and it must equal
                        // the stripped CSV header exactly to be found.
                        dwellDct[element + selectedMass + "->" + mass] = Convert.ToDouble(integration);
                    }
                    else
                    {
                        dwellDct[element + mass] = Convert.ToDouble(integration);
                    }
                }

                foreach (string key in Data.Keys)
                {
                    if (key != "Time" && key != "TotalBeam")
                    {
                        //element + mass selected
                        if (dwellDct.Keys.Contains(key))
                        {
                            DwellTimes[key] = dwellDct[key];
                            Console.WriteLine("Added dwelltime for " + key);
                        }
                        else
                        {
                            Console.WriteLine("Could not find dwell time for channel: " + key);
                        }
                    }
                }
            }
            else
            {
                foreach (string c in MinDiffs.Keys)
                {
                    // Without a method file the dwell time is the reciprocal of the smallest step;
                    // a channel that never changed keeps infinity and gets 0 here.
                    DwellTimes[c] = 1/MinDiffs[c];
                }
            }
        }

        public double[] TotalBeam()
        {
            double[] totalBeam = new double[Data["Time"].Count()];
            for(int d =0; d < totalBeam.Length; d++)
            {
                double sum = 0.0;
                foreach (string c in Data.Keys)
                {
                    // Every channel is summed; Time and the stored TotalBeam column are left out.
                    sum += c == "Time" || c == "TotalBeam" ? 0.0 : Data[c][d];
                }
                totalBeam[d] = sum;
            }
            return totalBeam;
        }

        ///<summary>
        ///Fill BaselineStats and PeakStats for every channel of DwellTimes from the samples whose
        ///time lies within the baseline and the signal range
        ///</summary>
        public void CalculateStats(double blStart, double blEnd, double sigStart, double sigEnd)
        {
            double[] time = Data["Time"];
            // twoSD is twice the sample standard deviation of the samples within the range
            Func<string, double, double, SignalStats> rangeStats = (c, start, end) =>
            {
                var samples = Data[c].Where((v, i) => time[i] >= start && time[i] <= end).ToList();
                double mean = samples.Average();
                double variance = samples.Sum(v => (v - mean) * (v - mean)) / (samples.Count - 1);
                return new SignalStats { mean = mean, twoSD = 2 * Math.Sqrt(variance), N = samples.Count };
            };
            foreach (string c in DwellTimes.Keys)
            {
                BaselineStats[c] = rangeStats(c, blStart, blEnd);
                PeakStats[c] = rangeStats(c, sigStart, sigEnd);
            }
        }
    }
}
