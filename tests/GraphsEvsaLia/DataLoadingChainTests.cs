/*
 * Tests of the history data loading chain and of the filters that process its data. The
 * constructor writes six rows with values 1 to 6 for one analog point into a fresh temporary
 * folder and clears the static DataLoader.Cache. Dispose clears the cache and deletes the folder,
 * so no cached range leaks into another test. Load runs the cache lookup, the history file loader,
 * AddToCache and the private MergeResults in turn. RunFilters feeds data through a Source, a
 * DigitalAnalogFilter and a NormalizeFilter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain;
using RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel;
using RALROVO.Graphs.JalmeDorDataProvider.HistoryFiles;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;
using Xunit;
using ExportedDataPoint = RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.DataPoint;
using TemplateDataPoint = RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint;

namespace RALROVO.Tests.GraphsEvsaLia
{
    /// <summary>
    /// The data loading and processing chain of 001 with the history files stand-in behind it.
    /// WPF and WinForms do not load here, and three parts of the chain name them: DataLoader.LoadData
    /// (WinForms' MessageBox), DataRequestedEventArgs (the ChartWindow) and the template data point
    /// (WPF colours). So a load takes LoadData's steps for history-file points one by one
    /// (RequestCache, the loader, AddToCache, MergeResults), the filters get their data from a test
    /// source, and template data points are made without their constructors.
    /// </summary>
    public class DataLoadingChainTests : IDisposable
    {
        /// <summary>
        /// Key of the single point; the merged result and the cache entries are read through it.
        /// </summary>
        private static readonly Guid POINT = new Guid("3f2b6c1e-8a4d-4e5f-9b7a-1c2d3e4f5a61");

        /// <summary>
        /// A new folder for each test instance.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "EvsaLia-" + Guid.NewGuid());
        private readonly DataLoader m_Loader = new DataLoader();
        private readonly List<DataPointInfo> m_Points;

        public DataLoadingChainTests()
        {
            DataLoader.Cache.Clear();
            Directory.CreateDirectory(Path.Combine(m_Folder, "Station1"));
            // Rows are "UTC time;value" with values 1 to 6 in time order; the ranges below pick
            // subsets of them.
            File.WriteAllLines(HistoryFile, new[] { "2025-02-28T12:00:00Z;1", "2025-03-10T00:00:00Z;2", "2025-03-15T12:00:00Z;3",
                                                    "2025-03-20T23:00:00Z;4", "2025-03-31T23:30:00Z;5", "2025-04-01T00:00:00Z;6" });
            // Station "Station1" and name "AI1" resolve to the file given by HistoryFile.
            m_Points = new List<DataPointInfo> { new DataPointInfo(POINT, "Station1", m_Folder, "AI1", HistoryValueType.Analog) };
        }

        public void Dispose()
        {
            DataLoader.Cache.Clear();
            Directory.Delete(m_Folder, true);
        }

        private string HistoryFile
        {
            get { return Path.Combine(m_Folder, "Station1", "AI1.csv"); }
        }

        private static DateTime Utc(string time)
        {
            // Strings ending in Z come back with Kind Utc, matching the loader's UTC times.
            return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// LoadData's steps for the history-file point between two UTC times.
        /// </summary>
        private IList<double> Load(string from, string to)
        {
            List<DataLoaderRequest> requests = new List<DataLoaderRequest> { new DataLoaderRequest(m_Points, new TimeStamp(Utc(from), Utc(to), false)) };
            // The list itself is passed to RequestCache, so what the cache returns and the
            // requests left in the list together form the answer; the loop loads only the requests
            // in that list.
            List<ResultClass> results = m_Loader.RequestCache(requests);
            foreach (DataLoaderRequest request in requests)
            {
                HistoryFilesLoader historyFilesLoader = new HistoryFilesLoader();
                historyFilesLoader.Initialize(m_Points[0].StationPath, m_Points[0].Station);
                ResultClass result = historyFilesLoader.GetData(request.DataPoints, request.TimeStamp.From, request.TimeStamp.To, RcHistoryType.LogHistory);
                // Storing the loaded result lets later calls answer overlapping ranges from the
                // cache.
                m_Loader.AddToCache(m_Points, result);
                results.Add(result);
            }
            // MergeResults is a private instance method, so it is reached by reflection and
            // combines cached and loaded results for the full range.
            MethodInfo mergeResults = typeof(DataLoader).GetMethod("MergeResults", BindingFlags.NonPublic | BindingFlags.Instance);
            ResultClass merged = (ResultClass)mergeResults.Invoke(m_Loader, new object[] { Utc(from), Utc(to), results });
            // The merged series is a SortedDictionary, so Values come in time order.
            return ((SortedDictionary<DateTime, double>)merged[POINT]).Values.ToList();
        }

        [Theory]
        [InlineData("2025-03-10T00:00:00Z", "2025-03-20T23:00:00Z", new[] { 2d, 3, 4 })]
        [InlineData("2025-02-15T00:00:00Z", "2025-03-31T23:45:00Z", new[] { 1d, 2, 3, 4, 5 })]
        public void RequestWithinOneMonthOrOverSeveralLoadsExactlyTheValuesInRange(string from, string to, double[] values)
        {
            Assert.Equal(values, Load(from, to));
        }

        [Fact]
        public void SecondRequestIsAnsweredFromTheCacheWhoseEntriesKeepTheirRange()
        {
            // Caches rows 2 to 4.
            Load("2025-03-10T00:00:00Z", "2025-03-20T23:00:00Z");
            // Reaches before the cached range: the rest is loaded and merged with the cached values.
            Assert.Equal(new[] { 1d, 2, 3 }, Load("2025-02-25T00:00:00Z", "2025-03-15T12:00:00Z"));
            // Every cache entry holds only times inside its own range, even after the merge above.
            Assert.All(DataLoader.Cache, entry => Assert.All(entry.ResultData[POINT].Keys.Cast<DateTime>(),
                                                           time => Assert.InRange(time, entry.TimeStamp.From, entry.TimeStamp.To)));

            File.Delete(HistoryFile);
            // The file is gone, so the value 3 can only come from the cache, whose ranges cover
            // this request.
            Assert.Equal(new[] { 3d }, Load("2025-03-12T00:00:00Z", "2025-03-16T00:00:00Z"));
        }

        /// <summary>
        /// The first link of a chain that hands on the data it is given.
        /// </summary>
        private class Source : AbstractFilter
        {
            public override FilterType FilterType
            {
                get { return FilterType.DataSource; }
            }

            /// <summary>
            /// Raises ProcessData, which is how the next filter receives the data.
            /// </summary>
            public void Send(ObtainedData obtainedData)
            {
                OnProcessData(new ProcessDataEventArgs(obtainedData));
            }
        }

        private readonly Source m_Source = new Source();
        /// <summary>
        /// Built once and then reused, so the chain and its cancel state persist across RunFilters
        /// calls within one test.
        /// </summary>
        private NormalizeFilter m_LastFilter;

        /// <summary>
        /// The data that comes out of the filters, joined as the chart window joins them.
        /// </summary>
        private ObtainedData RunFilters(ObtainedData obtainedData)
        {
            if (m_LastFilter == null)
            {
                DigitalAnalogFilter digitalAnalogFilter = new DigitalAnalogFilter { PreviousFilter = m_Source };
                m_LastFilter = new NormalizeFilter { PreviousFilter = digitalAnalogFilter };
            }
            ObtainedData result = null;
            // result stays null if the chain hands nothing on; the cancel test relies on this.
            m_LastFilter.ProcessData += e => result = e.ObtainedData;
            m_Source.Send(obtainedData);
            return result;
        }

        private static TemplateDataPoint TemplatePoint(ExportedDataPoint exportedDataPoint, bool normalize)
        {
            // Creates the template data point without running its constructor, then sets
            // RcExportedDataPoint through reflection.
            TemplateDataPoint dataPoint = (TemplateDataPoint)RuntimeHelpers.GetUninitializedObject(typeof(TemplateDataPoint));
            typeof(TemplateDataPoint).GetProperty("RcExportedDataPoint").SetValue(dataPoint, exportedDataPoint);
            dataPoint.Normalize = normalize;
            // 0 to 100 is the target range of normalisation.
            dataPoint.MinValue = 0;
            dataPoint.MaxValue = 100;
            return dataPoint;
        }

        private static DataPointWithValues<T> Series<T>(bool normalize, params T[] values)
        {
            // One value per hour from hour 0 on, so the hour in the time stamp identifies each
            // value.
            DataPointWithValues<T> series = new DataPointWithValues<T>(Guid.NewGuid(), TemplatePoint(new ExportedDataPoint(), normalize));
            for (int i = 0; i < values.Length; i++)
            {
                series.Values.Add(new DataPointValue<T>(new DateTime(2025, 3, 1, i, 0, 0), values[i], "", -1));
            }
            return series;
        }

        [Fact]
        public void DigitalStatesBecomeASteppedAnalogSeries()
        {
            ObtainedData obtainedData = new ObtainedData();
            DataPointWithValues<string> states = Series(false, "Off", "On", "On", "Fault");
            // "Fault" is not mapped, and the filter gives it the next number, 2, as the last
            // assertion checks.
            states.DataPoint.RcExportedDataPoint.DigitalAnalogDictionary.Add("Off", 0);
            states.DataPoint.RcExportedDataPoint.DigitalAnalogDictionary.Add("On", 1);
            obtainedData.DigitalData.Add(states);

            ObtainedData result = RunFilters(obtainedData);

            Assert.Empty(result.DigitalData);
            // Stepped output: where the state changes, a point with the old number is added at the
            // new time before the new number. So Off to On at hour 1 gives "1 0" then "1 1", On to
            // On at hour 2 gives one point, and On to Fault at hour 3 gives "3 1" then "3 2".
            Assert.Equal(new[] { "0 0 Off", "1 0 On", "1 1 On", "2 1 On", "3 1 Fault", "3 2 Fault" },
                         Assert.Single(result.AnalogData).Values.Select(v => v.TimeStamp.Hour + " " + v.Value + " " + v.Label));
            Assert.Equal(2, states.DataPoint.RcExportedDataPoint.DigitalAnalogDictionary["Fault"]);
        }

        [Fact]
        public void NormalizationMapsASeriesOntoTheTemplateRange()
        {
            ObtainedData obtainedData = new ObtainedData();
            obtainedData.AnalogData.Add(Series(true, 10d, 15, 20));
            obtainedData.AnalogData.Add(Series(true, 5d, 5));
            obtainedData.AnalogData.Add(Series(false, 10d, 20));

            ObtainedData result = RunFilters(obtainedData);

            // Values 10, 15, 20 span 10 to 20, so 15 maps to (15 − 10) / (20 − 10) × 100 = 50, and
            // the label records that mapping.
            Assert.Equal(new[] { 0d, 50, 100 }, result.AnalogData[0].Values.Select(v => v.Value));
            Assert.StartsWith("Normalization\n50\n(15 [10, 20] -> 50 [0, 100])", result.AnalogData[0].Values[1].Label);
            // A constant series is taken as the range from 0 to its value.
            Assert.Equal(new[] { 100d, 100 }, result.AnalogData[1].Values.Select(v => v.Value));
            // Normalize is false, so the values pass unchanged.
            Assert.Equal(new[] { 10d, 20 }, result.AnalogData[2].Values.Select(v => v.Value));
        }

        [Fact]
        public void CancelledChainPassesNoDataOnUntilTheNextRequest()
        {
            ObtainedData obtainedData = new ObtainedData();
            obtainedData.AnalogData.Add(Series(false, 1d));
            RunFilters(obtainedData);

            // Cancelling the last filter sets CancelPending on the source at the head of the
            // chain.
            m_LastFilter.Cancel();
            Assert.True(m_Source.CancelPending);
            // While the cancel is pending, no data comes out.
            Assert.Null(RunFilters(obtainedData));

            // A DataRequestedEventArgs names the ChartWindow, so the request here carries none.
            m_LastFilter.DataRequest(null);
            Assert.False(m_Source.CancelPending);
            // With only an analog, non-normalised series, the same ObtainedData object comes out
            // that went in.
            Assert.Same(obtainedData, RunFilters(obtainedData));
        }
    }
}
