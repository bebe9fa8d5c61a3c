using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel;
using RALROVO.DataModel.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALROVO.AlarmServer.DataModel.View
{

    /// <summary>
    /// Represents a viewmodel of the ActualAlarms view
    /// </summary>
    public class ActualAlarms : ViewModelBase
    {

        private Data.History m_ActualAlarms;

        /// <summary>
        /// Maps each data query to its view, so both must be added and removed together.
        /// </summary>
        private BindableCollectionWithDictionary<Data.HistoryQuery, View.HistoryQuery> m_ActualAlarmsQueries = new BindableCollectionWithDictionary<Data.HistoryQuery, View.HistoryQuery>();

        public BindableCollectionWithDictionary<Data.HistoryQuery, View.HistoryQuery> ActualAlarmsQueries
        {
            get { return m_ActualAlarmsQueries; }
        }

        private bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            // Raises the notification on every set, even when the value is unchanged.
            set { m_IsSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// Create an empty ActualAlarms
        /// </summary>
        public ActualAlarms()
        {
        }

        /// <summary>
        /// Create a view from an ActualAlarms
        /// </summary>
        public ActualAlarms(Data.History actualAlarms)
        {
            SetActualAlarms(actualAlarms);
        }

        /// <summary>
        /// Set the ActualAlarms
        /// </summary>
        public void SetActualAlarms(Data.History actualAlarms)
        {
            // Existing queries are left in place. Only UnsetActualAlarms clears them.
            m_ActualAlarms = actualAlarms;
            IsSelected = true;
        }

        /// <summary>
        /// Unset the ActualAlarms
        /// </summary>
        public void UnsetActualAlarms()
        {
            m_ActualAlarms = null;
            ActualAlarmsQueries.Clear();
            RaisePropertyChanged("ActualAlarmsQueries");
        }

        /// <summary>
        /// Register a new ActualAlarmsQuery in the List of queries to process
        /// </summary>
        public HistoryQuery AddActualAlarmsQuery(string name, IList<Data.AlarmPointsPackage> alarmPointPackages, TimePeriod timePeriod, DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            IsSelected = true;

            // Requires a history set by SetActualAlarms. The data query is created there first,
            // and the result then keys the view entry.
            Data.HistoryQuery historyQuery = m_ActualAlarms.AddHistoryQuery(name, alarmPointPackages, timePeriod, dateTimeFrom, dateTimeTo);


            View.HistoryQuery actualAlarmsQuery = new View.HistoryQuery(historyQuery);

            ActualAlarmsQueries.Add(historyQuery, actualAlarmsQuery);

            actualAlarmsQuery.IsSelected = true;

            return actualAlarmsQuery;

        }


        /// <summary>
        /// Unregister a previously registerd ActualAlarmsQuery
        /// </summary>
        /// <param name="actualAlarmsQuery"></param>
        public void RemoveActualAlarmsQuery(View.HistoryQuery actualAlarmsQuery)
        {

            ((System.Collections.ObjectModel.Collection<View.HistoryQuery>)ActualAlarmsQueries).Remove(actualAlarmsQuery);

            // The view entry is removed first, then its data query from the history, so the two
            // stay in step.
            m_ActualAlarms.RemoveHistoryQuery(actualAlarmsQuery.GetHistoryQuery());

        }

        /// <summary>
        /// Unregister all the previously registered ActualAlarmsQuery
        /// </summary>
        public void RemoveAllActualAlarmsQueries()
        {

            ActualAlarmsQueries.Clear();

            // Clears the history's queries as well, to match the emptied view list.
            m_ActualAlarms.RemoveAllQueries();

        }

    }

}
