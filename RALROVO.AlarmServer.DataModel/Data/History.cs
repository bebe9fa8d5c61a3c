/*
 * Holds a history wrapper for every alarm point of a configuration, plus the history queries run
 * over them. Update rebuilds the HistoryAlarmPoint map from the configuration, keyed by alarm
 * point id. AddHistoryQuery flattens the given packages into deduplicated points and picks their
 * existing wrappers. It then registers a new HistoryQuery and asks the shared AlarmPointsUpdater
 * for history, per tree path or per point, before starting the query. Removing a query stops it
 * before it leaves the list.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using RALROVO.DataModel;
    using RALROVO.DataModel.Collections;
    using RALROVO.Core.Access.Control;

    public class History : DataModelBase {

        /// <summary>
        /// Shared with every HistoryAlarmPoint and used by AddHistoryQuery to request history.
        /// </summary>
        private AlarmPointsUpdater m_AlarmPointsRecordUpdater;

        private BindableCollectionWithDictionary<string, HistoryAlarmPoint> m_HistoryAlarmPoints = new BindableCollectionWithDictionary<string, HistoryAlarmPoint>();
        public BindableCollectionWithDictionary<string, HistoryAlarmPoint> HistoryAlarmPoints {
            get { return m_HistoryAlarmPoints; }
        }

        private ObservableCollection<HistoryQuery> m_HistoryQueries = new ObservableCollection<HistoryQuery>();
        public ObservableCollection<HistoryQuery> HistoryQueries {
            get { return m_HistoryQueries; }
        }

        public History(AlarmServerConfiguration alarmServerConfiguration, AlarmPointsUpdater alarmPointsRecordUpdater) {
            m_AlarmPointsRecordUpdater = alarmPointsRecordUpdater;
            this.Update(alarmServerConfiguration);
        }

        private void ClearHistoryAlarmPoints() {
            this.HistoryAlarmPoints.Clear();
        }

        private void AddHistoryAlarmPoint(AlarmPoint alarmPoint) {
            HistoryAlarmPoint historyAlarmPoint = new HistoryAlarmPoint(alarmPoint, m_AlarmPointsRecordUpdater);
            this.HistoryAlarmPoints.Add(historyAlarmPoint.AlarmPoint.Id, historyAlarmPoint);
        }

        /// <summary>
        /// A null configuration or a null AlarmPoints leaves the map empty, and later queries then
        /// match no points.
        /// </summary>
        public void Update(AlarmServerConfiguration alarmServerConfiguration) {
            this.ClearHistoryAlarmPoints();
            if (alarmServerConfiguration != null) {
                if (alarmServerConfiguration.AlarmPoints != null) {
                    foreach (AlarmPoint alarmPoint in alarmServerConfiguration.AlarmPoints) {
                        this.AddHistoryAlarmPoint(alarmPoint);
                    }
                }
            }
        }

        public HistoryQuery AddHistoryQuery(string name, IList<AlarmPointsPackage> alarmPointPackages, TimePeriod timePeriod, DateTime dateTimeFrom, DateTime dateTimeTo) {

            List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
            foreach (AlarmPointsPackage alarmPointPackage in alarmPointPackages) {
                if (alarmPointPackage.AlarmPoints != null) {
                    alarmPoints.AddRange(alarmPointPackage.AlarmPoints);
                }
            }

            // Remove any duplicates
            AlarmTreeHelpers.RemoveDuplicateAlarmPoints(alarmPoints);

            var historyAlarmPoints = new List<HistoryAlarmPoint>();
            foreach (AlarmPoint alarmPoint in alarmPoints) {
                // Points missing from the map, such as points added to the configuration after the
                // last Update, are left out of the query.
                if (this.HistoryAlarmPoints.ContainsKey(alarmPoint.Id)) {
                    historyAlarmPoints.Add(this.HistoryAlarmPoints.GetValue(alarmPoint.Id));
                }
            }

            // The query receives both the filtered wrappers and the original packages.
            HistoryQuery historyQuery = new HistoryQuery(name, historyAlarmPoints, alarmPointPackages, timePeriod, dateTimeFrom, dateTimeTo);
            this.HistoryQueries.Add(historyQuery);
            foreach (AlarmPointsPackage alarmPointPackage in alarmPointPackages) {
                // A package with path and id is requested once for its whole tree path. Other
                // packages are requested point by point, so a package of n points issues n
                // requests.
                if (alarmPointPackage.HasPathAndId) {
                    // For TimePeriod.From, dateTimeTo is ignored and the range ends one hour after
                    // the current UTC time. Example: a request at 12:00 UTC ends at 13:00 UTC.
                    // Every other TimePeriod uses dateTimeTo.
                    if (timePeriod == TimePeriod.From) {
                        m_AlarmPointsRecordUpdater.GetHistory(alarmPointPackage.TreeId, alarmPointPackage.Path, dateTimeFrom, DateTime.UtcNow + new TimeSpan(1, 0, 0));
                    } else {
                        m_AlarmPointsRecordUpdater.GetHistory(alarmPointPackage.TreeId, alarmPointPackage.Path, dateTimeFrom, dateTimeTo);
                    }
                } else {
                    if (timePeriod == TimePeriod.From) {
                        foreach (var alarmPoint in alarmPointPackage.AlarmPoints) {
                            m_AlarmPointsRecordUpdater.GetHistory(alarmPoint.Id, dateTimeFrom, DateTime.UtcNow + new TimeSpan(1, 0, 0));
                        }
                    } else {
                        foreach (var alarmPoint in alarmPointPackage.AlarmPoints) {
                            m_AlarmPointsRecordUpdater.GetHistory(alarmPoint.Id, dateTimeFrom, dateTimeTo);
                        }
                    }
                }
            }
            // The query is started only after all history requests have been issued.
            historyQuery.Start();
            return historyQuery;
        }

        /// <summary>
        /// Stops the query and clears its selection before removing it from the list.
        /// </summary>
        public void RemoveHistoryQuery(HistoryQuery historyQuery) {
            historyQuery.Stop();
            historyQuery.IsSelected = false;
            this.HistoryQueries.Remove(historyQuery);
        }

        /// <summary>
        /// Each query is stopped before the list is cleared, so no removed query keeps running.
        /// </summary>
        public void RemoveAllQueries() {
            foreach (HistoryQuery historyQuery in this.HistoryQueries) {
                historyQuery.Stop();
            }
            this.HistoryQueries.Clear();
        }
    }
}
