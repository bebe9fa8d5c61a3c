/*
 * Runs one history query over a set of HistoryAlarmPoint objects. A background thread repeatedly
 * copies their records that fall inside the query's time range into AlarmPointsHistory and feeds
 * them to AlarmSequenceGrouping. The constructor stores the inputs, sorts the default view of
 * AlarmPointsHistory by ClientChangeTime with the newest first, and prepares the thread without
 * starting it. Start marks the query active and starts the thread; Stop marks it inactive, and
 * DoUpdate returns at its next IsActive check. Each pass skips records whose unique id is already
 * a key in AlarmPointsHistory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Data;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.Shared;
using RALROVO.DataModel.Collections;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class HistoryQuery : RALROVO.DataModel.DataModelBase
    {
        #region Constants

        private const string UPDATE_THREAD_NAME = "HistoryQuery - refresh thread";

        #endregion //Constants

        #region Events

        public event EventHandler OnPointsAdded;

        #endregion

        #region Properties
        private List<HistoryAlarmPoint> m_HistoryQueryAlarmPoints;

        public List<HistoryAlarmPoint> HistoryAlarmPoints
        {
            get { return m_HistoryQueryAlarmPoints; }
            private set 
            {                
                List<HistoryAlarmPoint> oldv = m_HistoryQueryAlarmPoints;
                m_HistoryQueryAlarmPoints = value;
                RaisePropertyChanged("HistoryQueryAlarmPoints", oldv);                
            }
        }        
        
        /// <summary>
        /// Keyed by record unique id; DoUpdate checks and adds keys here, and the constructor's
        /// sort applies to this collection's default view.
        /// </summary>
        private BindableCollectionWithDictionary<string, AlarmPoint> m_AlarmPointsHistory = new BindableCollectionWithDictionary<string, AlarmPoint>();
        
        public BindableCollectionWithDictionary<string, AlarmPoint> AlarmPointsHistory { get { return m_AlarmPointsHistory; } }


        private AlarmSequenceGrouping m_AlarmSequenceGrouping = new AlarmSequenceGrouping();
        public AlarmSequenceGrouping AlarmSequenceGrouping { get { return m_AlarmSequenceGrouping; } }

        /// <summary>
        /// With TimePeriod.From only the From value bounds the query; any other value uses both
        /// From and To, as BelongsToQuery shows.
        /// </summary>
        private TimePeriod m_TimePeriod;

        public TimePeriod TimePeriod
        {
            get { return m_TimePeriod; }
            set
            {
                m_TimePeriod = value;
            }
        }

        private DateTime m_From;

        public DateTime From
        {
            get { return m_From; }
            set
            {
                m_From = value;
            }
        }

        private DateTime m_To;

        public DateTime To
        {
            get { return m_To; }
            set
            {
                m_To = value;
            }
        }

        private string m_Name;

        public string Name
        {
            get { return m_Name; }
            private set
            {
                m_Name = value;
            }
        }

        private string m_FullName;

        public string FullName
        {
            get { return m_FullName; }
            private set
            {
                m_FullName = value;
            }
        }
        #endregion //Properties

        #region Fields

        /// <summary>
        /// Created once by InitializeUpdateThread and started by Start.
        /// </summary>
        private Thread m_UpdateThread;

        private bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                bool oldv = m_IsSelected;
                m_IsSelected = value;
                RaisePropertyChanged("IsSelected", oldv);
            }
        }

        private IList<AlarmPointsPackage> m_AlarmPointPackages;

        public IList<AlarmPointsPackage> AlarmPointPackages
        {
            get { return m_AlarmPointPackages; }
            private set { m_AlarmPointPackages = value; }
        }
        #endregion //Fields

        #region Class Constructors

        public HistoryQuery(string name, List<HistoryAlarmPoint> alarmPoints, IList<AlarmPointsPackage> alarmPointPackages, TimePeriod timePeriod, DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            Name = name;
            HistoryAlarmPoints = alarmPoints;
            TimePeriod = timePeriod;
            From = dateTimeFrom;
            To = dateTimeTo;
            IsSelected = true;

            AlarmPointPackages = alarmPointPackages;
            
            ListSortDirection ascending = ListSortDirection.Descending;
            ((ListCollectionView)CollectionViewSource.GetDefaultView(AlarmPointsHistory)).SortDescriptions.Add(new SortDescription("ClientChangeTime", ascending));

            // Only builds the thread; nothing runs until Start is called.
            InitializeUpdateThread();
        }
        #endregion

        #region internal methods

        private void InitializeUpdateThread()
        {
            m_UpdateThread = new Thread(DoUpdate);
            // For example, Name "Q1" gives the thread name "HistoryQuery - refresh thread[Q1]".
            m_UpdateThread.Name = UPDATE_THREAD_NAME + "[" + Name + "]";
            // A background thread does not keep the process alive when the application exits.
            m_UpdateThread.IsBackground = true;
        }

        public void Start()
        {
            // Returns early while already active, so a second Start does not call Thread.Start
            // again on the running thread.
            if (IsActive)
                return;

            // Activate comes before Thread.Start because DoUpdate loops only while IsActive;
            // started first, the thread could see the query as inactive and return at once.
            Activate();

            m_UpdateThread.Start();

        }

        public void Stop()
        {
            if (!IsActive)
                return;           
            // Does not wait for the thread; DoUpdate sees the change at its next IsActive check,
            // which can come up to the one-second sleep later.
            Deactivate();

        }

        private void DoUpdate()
        {
            while (IsActive)
            {

            
                DateTime test1 = DateTime.UtcNow;
                Console.WriteLine("HQ: " + HistoryAlarmPoints.Count);
                List<AlarmPoint> newPoints = new List<AlarmPoint>();
                newPoints.Clear();

                foreach (HistoryAlarmPoint hap in HistoryAlarmPoints)
                {
                    if (!IsActive)
                        return;                    
                    

                    // Locking the same SyncRoot that HistoryAlarmPoint.Update uses stops records
                    // from being added to this collection while it is enumerated.
                    lock (((ICollection)hap.RecordsHistory).SyncRoot)
                    {
                        foreach (AlarmRecord hapAlarmRecord in hap.RecordsHistory)
                        {
                            if (!IsActive)
                                return;                     

                            // Wraps the source point and the record in a new AlarmPoint only when
                            // the record's unique id is not yet in AlarmPointsHistory and the
                            // record passes the time filter.
                            if (!m_AlarmPointsHistory.ContainsKey(hapAlarmRecord.GetUniqueId()) && BelongsToQuery(hapAlarmRecord))
                                newPoints.Add(new AlarmPoint(hap.AlarmPoint, hapAlarmRecord));
                        }
                    }
                }

                Console.WriteLine("HQ: Time..." + (DateTime.UtcNow - test1));
                Console.WriteLine("HQ: Grouping... " + newPoints.Count);
                // The grouping receives all of this pass's new points first, and only then are the
                // same points added to AlarmPointsHistory under their RecordUniqueId.
                foreach (AlarmPoint point in newPoints)
                {
                    this.AlarmSequenceGrouping.TryAddAlarmPoint(point);
                }


                Console.WriteLine("HQ: ADD... " + newPoints.Count);
                foreach (AlarmPoint point in newPoints)
                {
                    AlarmPointsHistory.Add(point.RecordUniqueId, point);
                }


                Console.WriteLine("HQ: All Time..." + (DateTime.UtcNow - test1));

                Console.WriteLine("HQ: Sleep... ");
                // Pauses one second between passes; records that arrive in the meantime are picked
                // up on the next pass.
                Thread.Sleep(1000);
            }
        }
        

        /// <summary>
        /// Both bounds are inclusive. Example: From 10:00 and To 11:00; a record at 11:00 passes, a
        /// record at 11:30 passes only when TimePeriod is TimePeriod.From, and a record at 09:59
        /// never passes.
        /// </summary>
        private bool BelongsToQuery(AlarmRecord alarmRecord)
        {
            bool addToQuery = false;
            if (TimePeriod == TimePeriod.From)
            {
                if (alarmRecord.ClientChangeTime >= From)
                {
                    addToQuery = true;
                }
            }
            else if (alarmRecord.ClientChangeTime >= From && alarmRecord.ClientChangeTime <= To)
            {
                addToQuery = true;
            }
            return addToQuery;
        }
        #endregion //internal methods
    }
}
