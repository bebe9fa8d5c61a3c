/*
 * Acts as the data-source stage of a filter chain. On a data request it loads history values for
 * the template's data points, converts them to analog and digital series and passes them on
 * through OnProcessData. Loading sorts the data points by source into a history-file group and a
 * JalmeDorDb group. For each group, the requested range is first matched against a static cache
 * shared by every instance, the uncovered rest is widened to whole months and fetched, and each
 * fetched result is offered to the cache. All results are then merged per data point, trimmed to
 * the requested range and turned back to local time, with CancelPending checked between steps.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using RALROVO.Graphs.JalmeDorDataProvider.HistoryFiles;
using RALROVO.Graphs.JalmeDorDataProvider.JalmeDorDb;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;
using ResultClass = RALROVO.Graphs.JalmeDorDataProvider.Temp.ResultClass;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class DataLoader : AbstractFilter
    {
        private ObtainedData m_ObtainedData;
        /// <summary>
        /// Set from the request at the start of DataRequest and read by ConvertToObtainedData, so
        /// conversion depends on DataRequest having run first.
        /// </summary>
        private Template m_Template;
        /// <summary>
        /// These hold the loader of the request being fetched and are replaced for each request in
        /// LoadData, so Cancel can reach whichever loader is active; both stay null until that
        /// source is first used.
        /// </summary>
        private HistoryFilesLoader m_HistoryFilesLoader;
        private JalmeDorDbLoader m_JalmeDorDbLoader;

        /// <summary>
        /// Static, so one cache is shared by every DataLoader for the life of the process;
        /// AddToCache appends entries and RequestCache drops entries whose data points do not match
        /// a request.
        /// </summary>
        private static List<CacheEntry> m_Cache = new List<CacheEntry>();
        public static List<CacheEntry> Cache
        {
            get { return m_Cache; }
        }

        /// <summary>
        /// Answers what it can from the cache and rewrites dataLoaderRequests in place to the
        /// ranges still to be fetched, returning the cached results it used. Each cache entry is
        /// tested against every request; where the data points match, SplitRequests cuts the
        /// overlap out of the request list. Returned results are whole cached histories, not cut to
        /// the request, so MergeResults trims them later.
        /// </summary>
        public List<ResultClass> RequestCache(List<DataLoaderRequest> dataLoaderRequests)
        {
            List<ResultClass> returnedCachedData = new List<ResultClass>();
            ResultClass returnedCachedDataEntry = new ResultClass();
            List<CacheEntry> oldCacheEntries = new List<CacheEntry>();
            foreach (CacheEntry cacheEntry in Cache)
            {
                // The requests are copied for each cache entry because SplitRequests removes and
                // adds requests in dataLoaderRequests, which must not change while it is
                // enumerated; a request split by one entry is seen as its new pieces by the next
                // entry.
                List<DataLoaderRequest> dataLoaderRequestsToProcess = new List<DataLoaderRequest>(dataLoaderRequests);
                foreach (DataLoaderRequest dataLoaderRequest in dataLoaderRequestsToProcess)
                {
                    if (cacheEntry.IsCurrentEntryForProvidedDataPoints(dataLoaderRequest.DataPoints))
                    {
                        returnedCachedDataEntry = SplitRequests(dataLoaderRequest, cacheEntry, dataLoaderRequests);
                        if (returnedCachedDataEntry != null)
                        {
                            returnedCachedData.Add(returnedCachedDataEntry);
                        }
                    }
                    else
                    {
                        // An entry whose data points do not match this request is marked for
                        // removal, so the cache keeps only entries for the data points currently
                        // asked for.
                        oldCacheEntries.Add(cacheEntry);
                    }
                }
            }
            // Removal waits until after the loop, since removing from Cache while it is enumerated
            // would throw.
            foreach (CacheEntry cacheEntry in oldCacheEntries)
            {
                Cache.Remove(cacheEntry);
                Console.WriteLine("CacheEntryRemoved (old):" + cacheEntry.TimeStamp);
            }
            // Whatever is left, including the pieces SplitRequests added, is widened to whole
            // months before the caller fetches it.
            OpimizeRequestsToMonths(dataLoaderRequests);
            return returnedCachedData;
        }

        /// <summary>
        /// Compares one request with one cache entry and, where they overlap, replaces the request
        /// in dataLoaderRequests by the parts the entry does not cover and returns the entry's
        /// whole result. Example: a request for 1 Jan to 31 Mar against an entry for 1 Feb to 28
        /// Feb falls in the last case and becomes two requests, 1 Jan to 1 Feb and 28 Feb to 31
        /// Mar; the pieces share their boundary instants with the entry.
        /// </summary>
        private ResultClass SplitRequests(DataLoaderRequest dataLoaderRequest, CacheEntry cacheEntry,
                                          List<DataLoaderRequest> dataLoaderRequests)
        {
            // The request ends before the entry starts: no overlap, so the request is left
            // unchanged.
            if (dataLoaderRequest.TimeStamp.From < cacheEntry.TimeStamp.From &&
                dataLoaderRequest.TimeStamp.To < cacheEntry.TimeStamp.From)
            {
                return null;
            }
            // The request starts after the entry ends: no overlap either.
            if (dataLoaderRequest.TimeStamp.From > cacheEntry.TimeStamp.To &&
                dataLoaderRequest.TimeStamp.To > cacheEntry.TimeStamp.To)
            {
                return null;
            }
            // The entry covers the whole request, so nothing is left to fetch for it.
            if (dataLoaderRequest.TimeStamp.From >= cacheEntry.TimeStamp.From &&
                dataLoaderRequest.TimeStamp.To <= cacheEntry.TimeStamp.To)
            {
                dataLoaderRequests.Remove(dataLoaderRequest);
                return cacheEntry.ResultData;
            }
            // The request reaches into the start of the entry: only the part before the entry is
            // still fetched.
            if (dataLoaderRequest.TimeStamp.From < cacheEntry.TimeStamp.From &&
                dataLoaderRequest.TimeStamp.To >= cacheEntry.TimeStamp.From &&
                dataLoaderRequest.TimeStamp.To <= cacheEntry.TimeStamp.To)
            {
                dataLoaderRequests.Remove(dataLoaderRequest);
                dataLoaderRequests.Add(new DataLoaderRequest(dataLoaderRequest.DataPoints,
                                                             new TimeStamp(dataLoaderRequest.TimeStamp.From,
                                                                           cacheEntry.TimeStamp.From)));
                return cacheEntry.ResultData;
            }
            // The request starts inside the entry and runs past its end: only the part after the
            // entry is still fetched.
            if (dataLoaderRequest.TimeStamp.From >= cacheEntry.TimeStamp.From &&
                dataLoaderRequest.TimeStamp.From <= cacheEntry.TimeStamp.To &&
                dataLoaderRequest.TimeStamp.To > cacheEntry.TimeStamp.To)
            {
                dataLoaderRequests.Remove(dataLoaderRequest);
                dataLoaderRequests.Add(new DataLoaderRequest(dataLoaderRequest.DataPoints,
                                                             new TimeStamp(cacheEntry.TimeStamp.To,
                                                                           dataLoaderRequest.TimeStamp.To)));
                return cacheEntry.ResultData;
            }
            // The request spans the whole entry: the parts before and after it are both kept.
            if (dataLoaderRequest.TimeStamp.From < cacheEntry.TimeStamp.From &&
                dataLoaderRequest.TimeStamp.To > cacheEntry.TimeStamp.To)
            {
                dataLoaderRequests.Remove(dataLoaderRequest);
                dataLoaderRequests.Add(new DataLoaderRequest(dataLoaderRequest.DataPoints,
                                                             new TimeStamp(dataLoaderRequest.TimeStamp.From,
                                                                           cacheEntry.TimeStamp.From)));
                dataLoaderRequests.Add(new DataLoaderRequest(dataLoaderRequest.DataPoints,
                                                             new TimeStamp(cacheEntry.TimeStamp.To,
                                                                           dataLoaderRequest.TimeStamp.To)));
                return cacheEntry.ResultData;
            }
            // Reached only when the request starts after the entry ends but ends no later than the
            // entry does, that is, when its To lies before its From.
            return null;
        }

        /// <summary>
        /// Rounds the remaining requests to whole calendar months and merges adjacent months into
        /// one request each. Example: 10 Jan to 5 Mar gives the months Jan, Feb and Mar and then one
        /// request from 1 Jan to the end of 31 Mar.
        /// </summary>
        private void OpimizeRequestsToMonths(List<DataLoaderRequest> dataLoaderRequests)
        {
            // With nothing left to fetch the list stays empty; this also keeps the index into the
            // first request below valid.
            if (dataLoaderRequests.Count == 0)
            {
                return;
            }
            List<DateTime> months = new List<DateTime>();
            foreach (DataLoaderRequest dataLoaderRequest in dataLoaderRequests)
            {
                DateTime requestMonthFrom = new DateTime(dataLoaderRequest.TimeStamp.From.Year,
                                                         dataLoaderRequest.TimeStamp.From.Month, 1);
                DateTime requestMonthTo = new DateTime(dataLoaderRequest.TimeStamp.To.Year, dataLoaderRequest.TimeStamp.To.Month, 1);
                // The To month is included, so a request within one month still loads that month.
                for (; requestMonthFrom <= requestMonthTo; requestMonthFrom = requestMonthFrom.AddMonths(1))
                {
                    if (months.Contains(requestMonthFrom) == false)
                    {
                        months.Add(requestMonthFrom);
                    }
                }
            }

            months.Sort();
            // Every rebuilt request takes the data points of the first request; in LoadData every
            // request of a group carries the same list.
            List<DataPointInfo> dataPoints = dataLoaderRequests[0].DataPoints;
            dataLoaderRequests.Clear();
            // Each pass takes one run of consecutive months. Example: for months Jan, Feb and Apr,
            // at i = 0 the do loop finds Feb, stops at Mar and leaves i at 2; i-- makes it 1 and
            // the for step makes it 2, where Apr starts the next run. The result is 1 Jan to the
            // end of Feb, and 1 Apr to the end of Apr.
            for (int i = 0; i < months.Count; i++)
            {
                DateTime dateFrom = months[i];
                DateTime dateTo = dateFrom;
                do
                {
                    i++;
                    dateTo = dateTo.AddMonths(1);
                } while (months.Contains(dateTo));
                // Undoes the last increment, which was made for the missing month, so the for
                // loop's own increment lands on the first month of the next run.
                i--;

                // dateTo is the month after the last present one, so the range ends one tick before
                // it, at the end of the last day of the last present month.
                dateTo = dateTo.AddTicks(-1);
                dataLoaderRequests.Add(new DataLoaderRequest(dataPoints, new TimeStamp(dateFrom, dateTo)));
            }
        }

        /// <summary>
        /// Stores a fetched result for later requests unless CacheEntry could not derive a time
        /// range for it or an existing entry's range already contains the new range. The
        /// containment test compares time ranges only, not data points.
        /// </summary>
        public void AddToCache(List<DataPointInfo> dataPoints, ResultClass resultClass)
        {
            CacheEntry newCacheEntry = new CacheEntry(dataPoints, resultClass);
            if (newCacheEntry.TimeStamp == null)
            {
                return;
            } // could not make a valid cache entry
            foreach (CacheEntry cacheEntry in Cache)
            {
                if (cacheEntry.TimeStamp.From <= newCacheEntry.TimeStamp.From &&
                    cacheEntry.TimeStamp.To >= newCacheEntry.TimeStamp.From &&
                    cacheEntry.TimeStamp.From <= newCacheEntry.TimeStamp.To &&
                    cacheEntry.TimeStamp.To >= newCacheEntry.TimeStamp.To)
                {
                    return;
                } // the current cache entry is already included
            }
            Cache.Add(newCacheEntry);
        }

        public ObtainedData ObtainedData
        {
            get { return m_ObtainedData; }
            private set { m_ObtainedData = value; }
        }

        public Template Template
        {
            get { return m_Template; }
            private set { m_Template = value; }
        }

        public override FilterType FilterType
        {
            get
            {
                return DataLoadingAndProcessingChain.FilterType.DataSource;
            }
        }

        public DataLoader()
        {
        }

        #region Method Overrides

        /// <summary>
        /// Cancels the active loaders first, then lets the base class handle the cancel.
        /// </summary>
        public override void Cancel()
        {
            if (m_HistoryFilesLoader != null)
            {
                m_HistoryFilesLoader.Cancel();
            }
            if (m_JalmeDorDbLoader != null)
            {
                m_JalmeDorDbLoader.Cancel();
            }
            base.Cancel();
        }
        /// <summary>
        /// Entry point of this data source in the chain: it stores the template, loads and converts
        /// the data, and hands it on through OnProcessData. LoadData returns null only when
        /// cancelled, so the CancelPending checks also keep null from reaching the conversion.
        /// </summary>
        public override void DataRequest(DataRequestedEventArgs e)
        {
            Template = e.Template;
            ResultClass resultClass = LoadData(e);
            if (CancelPending)
            {
                return;
            }
            ObtainedData obtainedData = ConvertToObtainedData(resultClass);
            if (CancelPending)
            {
                return;
            }
            OnProcessData(new ProcessDataEventArgs(obtainedData));
        }

        /// <summary>
        /// Adds nothing to what the base class does with the data.
        /// </summary>
        protected override void OnProcessData(ProcessDataEventArgs e)
        {
            base.OnProcessData(e);
        }

        #endregion

        #region Data Loading

        /// <summary>
        /// Builds the UTC range and sorts the template's data points into history-file and
        /// JalmeDorDb groups. For each non-empty group it takes the cached results plus freshly
        /// fetched ones for the ranges the cache does not cover. All results are merged and trimmed
        /// to the range, then copied out with CancelPending checked per data point; it returns null
        /// as soon as a cancel is seen.
        /// </summary>
        private ResultClass LoadData(DataRequestedEventArgs e)
        {
            ResultClass returnedData = new ResultClass();
            // Loading, caching and trimming all work in UTC; ConvertToObtainedData turns the
            // timestamps back to local time.
            DateTime from = e.From.ToUniversalTime();
            DateTime to = e.To.ToUniversalTime();
            // prepare data parameters
            List<DataPointInfo> historyFileDataPoints = new List<DataPointInfo>();
            List<DataPointInfo> jalmeDorDbDataPoints = new List<DataPointInfo>();
            foreach (DataPoint dataPoint in e.Template.DataSource.DataPoints)
            {
                if (CancelPending)
                {
                    return null;
                }
                // Points of other types get no info and are skipped, as are points whose
                // DataSource is none of the three handled here.
                DataPointInfo dataPointInfo = CreateDataPointInfo(dataPoint);
                if (dataPointInfo != null)
                {
                    switch (dataPoint.DataSource)
                    {
                        case DataSourceType.JalmeDorDb:
                            jalmeDorDbDataPoints.Add(dataPointInfo);
                            break;
                        case DataSourceType.JalmeDorDbRT:
                            jalmeDorDbDataPoints.Add(dataPointInfo);
                            break;
                        case DataSourceType.JalmeDorFile:
                            historyFileDataPoints.Add(dataPointInfo);
                            break;
                    }
                }
            }
            // call to history files loader
            List<ResultClass> results = new List<ResultClass>();
            if (historyFileDataPoints.Count > 0)
            {
                List<DataLoaderRequest> dataLoaderRequests = new List<DataLoaderRequest>();
                dataLoaderRequests.Add(new DataLoaderRequest(historyFileDataPoints, new TimeStamp(from, to, false)));
                Console.WriteLine("Getting data from Cache: " + from + " " + to);
                // After this call dataLoaderRequests holds only the month-rounded ranges the cache
                // did not cover, possibly none.
                results = RequestCache(dataLoaderRequests);
                foreach (DataLoaderRequest dataLoaderRequest in dataLoaderRequests)
                {
                    if (CancelPending)
                    {
                        return null;
                    }
                    Console.WriteLine("Getting data:" + dataLoaderRequest.TimeStamp);
                    ResultClass m_ResultClass = null;
                    try
                    {
                        // A new loader is made for every request and kept in the field so Cancel
                        // can reach it; every request uses the station of the first history-file
                        // data point.
                        m_HistoryFilesLoader = new HistoryFilesLoader();
                        m_HistoryFilesLoader.Initialize(historyFileDataPoints[0].StationPath,
                                                      historyFileDataPoints[0].Station);
                        m_ResultClass = m_HistoryFilesLoader.GetData(dataLoaderRequest.DataPoints,
                                                                   dataLoaderRequest.TimeStamp.From,
                                                                   dataLoaderRequest.TimeStamp.To,
                                                                   RcHistoryType.LogHistory);
                    }
                    catch (Exception ex)
                    {
                        // A failed request is reported in a message box and adds no data; the
                        // other requests still run.
                        System.Windows.Forms.MessageBox.Show("Error while getting data from history files.\nStation path: " + historyFileDataPoints[0].StationPath + "\nStation: " + historyFileDataPoints[0].Station + "\nMessage:\n" + ex.Message, "Error");
                    }
                    
                    if (m_ResultClass != null) // new data from hard drive or from network
                    {
                        // The result is cached under the group's full data point list, which is
                        // also the list every request of this group carries.
                        AddToCache(historyFileDataPoints, m_ResultClass);
                        results.Add(m_ResultClass);
                    }
                }
            }                                       
            if (jalmeDorDbDataPoints.Count > 0)
            {
                List<DataLoaderRequest> dataLoaderRequests = new List<DataLoaderRequest>();
                dataLoaderRequests.Add(new DataLoaderRequest(jalmeDorDbDataPoints, new TimeStamp(from, to, false)));
                Console.WriteLine("Getting data from Cache: " + from + " " + to);
                // AddRange, not assignment, so results already collected from history files stay
                // in the list.
                results.AddRange(RequestCache(dataLoaderRequests));
                foreach (DataLoaderRequest dataLoaderRequest in dataLoaderRequests)
                {
                    if (CancelPending)
                    {
                        return null;
                    }
                    Console.WriteLine("Getting data:" + dataLoaderRequest.TimeStamp);
                    m_JalmeDorDbLoader = new JalmeDorDbLoader();
                    // Connection settings come from the template's first data point, whatever
                    // group it belongs to, and the connection is set up again for every request.
                    ServerError serverError =
                        m_JalmeDorDbLoader.Initialize(e.Template.DataSource.DataPoints[0].RalrovoDbUri,
                                                  e.Template.DataSource.DataPoints[0].RalrovoDbUser,
                                                  e.Template.DataSource.DataPoints[0].RalrovoDbPassword,
                                                  10000);
                    
                    if (serverError == ServerError.None)
                    {
                        ResultClass m_ResultClass = m_JalmeDorDbLoader.GetData(dataLoaderRequest.DataPoints,
                                                                           dataLoaderRequest.TimeStamp.From,
                                                                           dataLoaderRequest.TimeStamp.To,
                                                                           RcHistoryType.LogHistory);
                        AddToCache(jalmeDorDbDataPoints, m_ResultClass);
                        results.Add(m_ResultClass);
                    }
                    else
                    {
                        // On a connection error the server error is shown and this request adds no
                        // data; the remaining requests still try to connect.
                        System.Windows.Forms.MessageBox.Show(String.Format("Error connecting to JalmeDorDb server: {0} : {1}",e.Template.DataSource.DataPoints[0].RalrovoDbUri,serverError));
                    }
                }
            }
            if (CancelPending)
            {
                return null;
            }
            // Merging also drops any value outside from..to, since cached histories can cover a
            // wider range than was asked for.
            ResultClass resultFinal = MergeResults(from, to, results);
            foreach (KeyValuePair<Guid, IDictionary> keyValuePair in resultFinal)
            {
                if (CancelPending)
                {
                    return null;
                }
                if (returnedData.ContainsKey(keyValuePair.Key) == false)
                {
                    returnedData.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            Console.WriteLine("LOADED...");
            return returnedData;
        }

        /// <summary>
        /// Joins all results per data point id into one history each and keeps the first value seen
        /// for a timestamp, so cached data wins over fetched data for the same instant because
        /// cached results come first in the list. Each history is then copied into a
        /// SortedDictionary ordered by time and trimmed to from..to. Only
        /// VariableHistory&lt;double&gt; and VariableHistory&lt;string&gt; histories are carried
        /// into the result; any other history type is dropped.
        /// </summary>
        private ResultClass MergeResults(DateTime from, DateTime to, List<ResultClass> results)
        {
            ResultClass resultClass = new ResultClass();
            foreach (ResultClass result in results)
            {
                foreach (KeyValuePair<Guid, IDictionary> keyValuePair in result)
                {
                    // The values are copied into a new history, so the histories held by the cache
                    // keep their own time range.
                    if (resultClass.ContainsKey(keyValuePair.Key) == false)
                    {
                        resultClass.Add(keyValuePair.Key, (IDictionary) Activator.CreateInstance(keyValuePair.Value.GetType()));
                    }
                    foreach (DictionaryEntry dictionaryEntry in keyValuePair.Value)
                    {
                        if (resultClass[keyValuePair.Key].Contains(dictionaryEntry.Key) == false)
                        {
                            resultClass[keyValuePair.Key].Add(dictionaryEntry.Key, dictionaryEntry.Value);
                        }
                    }
                }
            }
            ResultClass resultClassFinal = new ResultClass();
            foreach (KeyValuePair<Guid, IDictionary> keyValuePair in resultClass)
            {
                if (keyValuePair.Value is VariableHistory<double>)
                {
                    SortedDictionary<DateTime, double> dictionary = new SortedDictionary<DateTime, double>();
                    foreach (DictionaryEntry dictionaryEntry in keyValuePair.Value)
                    {
                        dictionary.Add((DateTime) dictionaryEntry.Key, (double) dictionaryEntry.Value);
                    }
                    TrimValues(from, to, dictionary);
                    resultClassFinal.Add(keyValuePair.Key, dictionary);
                }
                if (keyValuePair.Value is VariableHistory<string>)
                {
                    SortedDictionary<DateTime, string> dictionary = new SortedDictionary<DateTime, string>();
                    foreach (DictionaryEntry dictionaryEntry in keyValuePair.Value)
                    {
                        dictionary.Add((DateTime) dictionaryEntry.Key, (string) dictionaryEntry.Value);
                    }
                    TrimValues(from, to, dictionary);
                    resultClassFinal.Add(keyValuePair.Key, dictionary);
                }
            }
            return resultClassFinal;
        }

        /// <summary>
        /// Removes every key before from or after to, keeping both bounds. The keys are collected
        /// first because removing from a dictionary while enumerating it throws.
        /// </summary>
        private void TrimValues(DateTime from, DateTime to, IDictionary values)
        {
            List<DateTime> dates = new List<DateTime>();
            DateTime tempDateTime;
            foreach (DictionaryEntry dictionaryEntry in values)
            {
                tempDateTime = (DateTime) dictionaryEntry.Key;
                if (tempDateTime < from || tempDateTime > to)
                {
                    dates.Add(tempDateTime);
                }
            }
            foreach (DateTime dateTime in dates)
            {
                values.Remove(dateTime);
            }
        }

        /// <summary>
        /// Walks the template's data points in template order, so the output follows that order,
        /// and builds one series per point that has a result: string histories go to DigitalData
        /// and double histories to AnalogData. Points without a result are left out. Each value
        /// gets an empty label and index -1.
        /// </summary>
        private ObtainedData ConvertToObtainedData(ResultClass resultClass)
        {
            ObtainedData obtainedData = new ObtainedData();
            foreach (DataPoint dataPoint in Template.DataSource.DataPoints)
            {
                // Id must parse as a Guid; it matches the key built from the same Id in
                // CreateDataPointInfo.
                Guid guid = new Guid(dataPoint.Id);
                if (resultClass.ContainsKey(guid))
                {
                    IDictionary iDictionary = resultClass[guid];
                    if (iDictionary is SortedDictionary<DateTime, string>)
                    {
                        DataPointWithValues<string> dataPointWithValues = new DataPointWithValues<string>(guid, dataPoint);
                        foreach (KeyValuePair<DateTime, string> keyValuePair in (SortedDictionary<DateTime, string>) iDictionary)
                        {
                            dataPointWithValues.Values.Add(new DataPointValue<string>(keyValuePair.Key.ToLocalTime(), keyValuePair.Value,String.Empty,-1));
                        }
                        obtainedData.DigitalData.Add(dataPointWithValues);
                    }
                    if (iDictionary is SortedDictionary<DateTime, double>)
                    {
                        DataPointWithValues<double> dataPointWithValues = new DataPointWithValues<double>(guid, dataPoint);
                        foreach (KeyValuePair<DateTime, double> keyValuePair in (SortedDictionary<DateTime, double>) iDictionary)
                        {
                            dataPointWithValues.Values.Add(new DataPointValue<double>(keyValuePair.Key.ToLocalTime(), keyValuePair.Value, String.Empty, -1));
                        }
                        obtainedData.AnalogData.Add(dataPointWithValues);
                    }
                }
            }
            return obtainedData;
        }

        /// <summary>
        /// Maps a template data point to the loader's description. AnalogIn, AnalogOut and
        /// ScriptAnalog become analog, and DigitalIn, DigitalOut and ScriptDigital become digital;
        /// any other type returns null and LoadData skips the point.
        /// </summary>
        private DataPointInfo CreateDataPointInfo(DataPoint dataPoint)
        {
            DataPointInfo dataPointInfo = null;
            RALROVO.Graphs.JalmeDorDataProvider.Temp.HistoryValueType historyValueType = HistoryValueType.Digital;
            if (dataPoint.Type == EvsaLia.JalmeDorExportDataModel.DataPointType.AnalogIn ||
                dataPoint.Type == EvsaLia.JalmeDorExportDataModel.DataPointType.AnalogOut ||
                dataPoint.Type == EvsaLia.JalmeDorExportDataModel.DataPointType.ScriptAnalog)
            {
                historyValueType = HistoryValueType.Analog;
            }
            else if (dataPoint.Type == EvsaLia.JalmeDorExportDataModel.DataPointType.DigitalIn ||
                     dataPoint.Type == EvsaLia.JalmeDorExportDataModel.DataPointType.DigitalOut ||
                     dataPoint.Type == EvsaLia.JalmeDorExportDataModel.DataPointType.ScriptDigital)
            {
                historyValueType = HistoryValueType.Digital;
            }
            else
            {
                return null;
            }
            // JalmeDorDbRT points also carry SoftPlcVariableGuid, which must parse as a Guid, and
            // SoftPlcRtId.
            if (dataPoint.DataSource == DataSourceType.JalmeDorDbRT)
            {
                dataPointInfo = new DataPointInfo(new Guid(dataPoint.Id),
                                          dataPoint.Station,
                                          dataPoint.DirPath,
                                          dataPoint.RcAddr,
                                          historyValueType,
                                          new Guid(dataPoint.SoftPlcVariableGuid),
                                          dataPoint.SoftPlcRtId);
            }
            else
            {
                dataPointInfo = new DataPointInfo(new Guid(dataPoint.Id),
                                          dataPoint.Station,
                                          dataPoint.DirPath,
                                          dataPoint.RcAddr,
                                          historyValueType);
            }


            return dataPointInfo;
        }
        #endregion

    }
}
