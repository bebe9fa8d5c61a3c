using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel.Collections;
using RALROVO.DataModel;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.DataModel.View
{
    /// <summary>
    /// Presents one Data.HistoryQuery to the UI, reading its name, time range, alarm point packages
    /// and result collections directly from the data object. Selection is stored in the data query
    /// itself, so it survives as long as that object does. The class also pairs a UI control with a
    /// saved settings object. Whenever either side is assigned and both are present, the settings
    /// are loaded into the control, so the two can be set in any order.
    /// </summary>
    public class HistoryQuery : ViewModelBase
    {
        private Data.HistoryQuery m_HistoryQuery;
        private ILoadSaveSettings m_HistoryQueryUserControl;
        private IRalrovoSerializable m_HistoryQueryUserControlSettings;
        /// <summary>
        /// Created on first access and then reused, so all readers share one grouped view over the
        /// same collection.
        /// </summary>
        private System.Windows.Data.ListCollectionView m_AlarmPointsHistoryView;

        public List<HistoryAlarmPoint> HistoryQueryAlarmPoints
        {
            // Passes through the data query's list itself, not a copy.
            get { return m_HistoryQuery.HistoryAlarmPoints; }
        }

        public BindableCollectionWithDictionary<string, AlarmPoint> AlarmPointsHistory
        {
            get { return m_HistoryQuery.AlarmPointsHistory; }
        }

        public System.Windows.Data.ListCollectionView AlarmPointsHistoryView
        {
            get 
            {
                if (m_AlarmPointsHistoryView == null)
                {
                    // Builds a FlatGroupListCollectionView over AlarmPointsHistory; later changes
                    // to the data query's collection are seen through this same view.
                    m_AlarmPointsHistoryView = new RALROVO.DataModel.Collections.FlatGroupListCollectionView(AlarmPointsHistory);
                }
                return m_AlarmPointsHistoryView;
            }
        }

        public TimePeriod TimePeriod
        {
            get { return m_HistoryQuery.TimePeriod; }
        }

        public DateTime From
        {
            get { return m_HistoryQuery.From; }
        }

        public DateTime To
        {
            get { return m_HistoryQuery.To; }
        }

        public string Name
        {
            get { return m_HistoryQuery.Name; }
        }

        public string FullName
        {
            get { return m_HistoryQuery.FullName; }
        }

        /// <summary>
        /// Reads and writes the flag on the data query, then notifies.
        /// </summary>
        public bool IsSelected
        {
            get { return m_HistoryQuery.IsSelected; }
            set
            {
                m_HistoryQuery.IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public IList<AlarmPointsPackage> AlarmPointPackages
        {
            get { return m_HistoryQuery.AlarmPointPackages; }
        }

        /// <summary>
        /// Assigning the control re-applies the stored settings, if any, on every set.
        /// </summary>
        public ILoadSaveSettings HistoryQueryUserControl
        {
            get { return m_HistoryQueryUserControl; }
            set 
            { 
                m_HistoryQueryUserControl = value;
                ApplyHistoryQueryUserControlSettings();
            }
        }

        /// <summary>
        /// Assigning settings pushes them into the current control, if one is set, on every set. If
        /// settings arrive first and the control later, the load happens when the control is
        /// assigned.
        /// </summary>
        public IRalrovoSerializable HistoryQueryUserControlSettings
        {
            get { return m_HistoryQueryUserControlSettings; }
            set 
            { 
                m_HistoryQueryUserControlSettings = value;
                ApplyHistoryQueryUserControlSettings();
            }
        }

        public HistoryQuery(Data.HistoryQuery historyQuery)
        {
            this.m_HistoryQuery = historyQuery;
        }

        /// <summary>
        /// Gives the wrapped data query back to History.RemoveHistoryQuery, which needs it to
        /// remove the query from the data history.
        /// </summary>
        public RALROVO.AlarmServer.DataModel.Data.HistoryQuery GetHistoryQuery()
        {
            return m_HistoryQuery;
        }

        /// <summary>
        /// Loads only when both the control and the settings are non-null; otherwise it does
        /// nothing.
        /// </summary>
        private void ApplyHistoryQueryUserControlSettings()
        {
            if (HistoryQueryUserControl != null && HistoryQueryUserControlSettings != null)
            {
                HistoryQueryUserControl.LoadSettings(HistoryQueryUserControlSettings);
            }
        }
    }
}
