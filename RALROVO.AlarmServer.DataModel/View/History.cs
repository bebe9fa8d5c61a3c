/*
 * View model for the alarm history, keeping a collection of HistoryQuery views in step with the
 * queries held by a Data.History. SetHistory, or the constructor that calls it, must run before
 * queries are added or removed, since those calls use the stored Data.History. Each add first
 * creates the data query in the history, then wraps it and stores the view keyed by that data
 * query. Removals go the other way: the view collection first, then the data history.
 */
using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel;
using RALROVO.DataModel.Collections;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class History : ViewModelBase
    {
        private Data.History m_History;

        private bool m_IsSelected;

        private BindableCollectionWithDictionary<Data.HistoryQuery, View.HistoryQuery> m_HistoryQueries
            = new BindableCollectionWithDictionary<Data.HistoryQuery, View.HistoryQuery>();
        /// <summary>
        /// Maps each Data.HistoryQuery to its view, which is the link RemoveHistoryQuery relies on
        /// when it reaches back to the data query.
        /// </summary>
        public BindableCollectionWithDictionary<Data.HistoryQuery, View.HistoryQuery> HistoryQueries
        {
            get { return m_HistoryQueries; }
        }

        /// <summary>
        /// Unlike the node views, this setter notifies even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set 
            { 
                m_IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public History()
        {
            
        }

        public History(Data.History history)
        {
            SetHistory(history);
        }

        /// <summary>
        /// Attaching a history also marks this view selected.
        /// </summary>
        public void SetHistory(Data.History history)
        {
            m_History = history;
            IsSelected = true;
        }

        /// <summary>
        /// Clears the query views as well as the reference, and raises HistoryQueries so bindings
        /// re-read the now empty collection.
        /// </summary>
        public void UnsetHistory()
        {
            m_History = null;
            m_HistoryQueries.Clear();
            RaisePropertyChanged("HistoryQueries");
        }

        /// <summary>
        /// Marks the history selected, asks the data history to create the query, wraps it, and
        /// registers the view under its data query before selecting it. The new view is returned to
        /// the caller.
        /// </summary>
        public HistoryQuery AddHistoryQuery(string name, IList<AlarmPointsPackage> alarmPointPackages, TimePeriod timePeriod, DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            IsSelected = true;
            Data.HistoryQuery historyQuery = 
                m_History.AddHistoryQuery(name, alarmPointPackages, timePeriod, dateTimeFrom, dateTimeTo);
            HistoryQuery historyQueryViewModel = new HistoryQuery(historyQuery);
            m_HistoryQueries.Add(historyQuery, historyQueryViewModel);
            historyQueryViewModel.IsSelected = true;
            return historyQueryViewModel;
        }

        /// <summary>
        /// Removes the view from the collection, then removes the data query it wraps from the
        /// history.
        /// </summary>
        public void RemoveHistoryQuery(HistoryQuery historyQuery)
        {
            HistoryQueries.Remove(historyQuery);
            m_History.RemoveHistoryQuery(historyQuery.GetHistoryQuery());
        }

        public void RemoveAllHistoryQueries()
        {
            HistoryQueries.Clear();
            m_History.RemoveAllQueries();
        }
    }
}
