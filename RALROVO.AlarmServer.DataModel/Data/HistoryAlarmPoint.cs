/*
 * Collects, for one alarm point, each alarm record the updater reports for it. The constructor
 * subscribes to the updater's AlarmRecordUpdatedEvent. The handler drops records whose Id differs
 * from the point's Id and passes the rest to Update, which adds a record only if its unique id is
 * not yet a key. HistoryQuery locks the same SyncRoot while it enumerates RecordsHistory, so
 * additions and enumeration do not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.Shared;
using RALROVO.DataModel.Collections;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class HistoryAlarmPoint : RALROVO.DataModel.DataModelBase
    {
        #region Properties

        private AlarmPoint m_AlarmPoint;

        public AlarmPoint AlarmPoint
        {
            get { return m_AlarmPoint; }
            private set { 
                m_AlarmPoint = value; 
            }
        }
        #endregion //Properties

        #region Fields
        private BindableCollectionWithDictionary<string, AlarmRecord> m_RecordsHistory = new BindableCollectionWithDictionary<string, AlarmRecord>();

        public ObservableCollection<AlarmRecord> RecordsHistory { get { return m_RecordsHistory; } }
        #endregion //Fields

        #region Class Constructors

        public HistoryAlarmPoint(AlarmPoint alarmPoint, AlarmPointsUpdater alarmPointsRecordUpdater)
        {
            this.AlarmPoint = alarmPoint;
            alarmPointsRecordUpdater.AlarmRecordUpdatedEvent += new EventHandler<AlarmRecordUpdatedEventArgs>(OnAlarmRecordUpdated);
        }
        #endregion

        #region events

        protected void OnAlarmRecordUpdated(object sender, AlarmRecordUpdatedEventArgs e)
        {
            // Ordinal comparison: ids match only when their characters are identical, with no
            // culture rules or case folding.
            if (!e.AlarmRecord.Id.Equals(AlarmPoint.Id, StringComparison.Ordinal))
                return;

            Update(e.AlarmRecord);
        }                
        #endregion events

        #region internal methods

        public void Update(AlarmRecord alarmRecord)
        {
            // The lock covers both the check and the add, so two concurrent updates with the same
            // unique id cannot both insert it.
            lock (((ICollection)m_RecordsHistory).SyncRoot)
            {
                if (!m_RecordsHistory.ContainsKey(alarmRecord.GetUniqueId()))
                {
                    m_RecordsHistory.Add(alarmRecord.GetUniqueId(), alarmRecord);
                }
            }
        }        
        #endregion
    }
}
