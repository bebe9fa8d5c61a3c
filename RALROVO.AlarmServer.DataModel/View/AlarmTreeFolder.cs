/*
 * Wraps a Data.AlarmTreeFolder as a bindable view node that holds folder-level totals written by
 * the visitors. GenericStateCounterVisitor sums item states and subfolder counters into the four
 * counters. LastAlarmVisitor picks one alarm point for LastAlarmPoint from the items and child
 * views. A parent folder or tree reads these properties when it is visited itself, so they feed
 * the totals further up. The class computes nothing on its own; it stores values and raises change
 * notifications.
 */
using RALROVO.DataModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel.WrapperViews;
using RALROVO.Core.VisitorPattern;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class AlarmTreeFolder : TreeDataModel
    {
        /// <summary>
        /// Counters and LastAlarmPoint notify on every set, whether or not the value changed, so a
        /// visitor pass that rewrites identical totals still refreshes bindings.
        /// </summary>
        private int m_AlarmPointsCount;
        private AlarmPoint m_LastAlarmPoint;
        private int m_IsActiveCount;
        private int m_IsAcknowledgedCount;
        private int m_IsMemoryCount;
        private int m_IsOkCount;
        /// <summary>
        /// Expansion and selection notify only when the flag flips.
        /// </summary>
        private bool m_IsExpanded;
        private bool m_IsSelected;

        /// <summary>
        /// Same object the base constructor wraps, kept under its concrete type.
        /// </summary>
        private Data.AlarmTreeFolder alarmTreeFolder;

        public int AlarmPointsCount
        {
            get { return m_AlarmPointsCount; }
            set
            {
                m_AlarmPointsCount = value;
                RaisePropertyChanged("AlarmPointsCount");
            }
        }

        public AlarmPoint LastAlarmPoint
        {
            get { return m_LastAlarmPoint; }
            set
            {
                m_LastAlarmPoint = value;
                RaisePropertyChanged("LastAlarmPoint");
            }
        }
        public int IsActiveCount
        {
            get { return m_IsActiveCount; }
            set
            {
                m_IsActiveCount = value;
                RaisePropertyChanged("IsActiveCount");
            }
        }
        public int IsAcknowledgedCount
        {
            get { return m_IsAcknowledgedCount; }
            set
            {
                m_IsAcknowledgedCount = value;
                RaisePropertyChanged("IsAcknowledgedCount");
            }
        }
        public int IsMemoryCount
        {
            get { return m_IsMemoryCount; }
            set
            {
                m_IsMemoryCount = value;
                RaisePropertyChanged("IsMemoryCount");
            }
        }
        public int IsOkCount
        {
            get { return m_IsOkCount; }
            set
            {
                m_IsOkCount = value;
                RaisePropertyChanged("IsOkCount");
            }
        }
        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (value != m_IsExpanded)
                {
                    m_IsExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (value != m_IsSelected)
                {
                    m_IsSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

		/// <summary>
		/// The folder data object becomes the wrapped item of TreeDataModel, and the typed
		/// reference is stored alongside it.
		/// </summary>
		public AlarmTreeFolder(Data.AlarmTreeFolder alarmTreeFolder) : base(alarmTreeFolder)
        {
            this.alarmTreeFolder = alarmTreeFolder;
        }

        /// <summary>
        /// Pure pass-through overrides; all notification handling stays in the base class.
        /// </summary>
        protected override void OnWrappedItemPropertyChanged(string propertyName)
        {
            base.OnWrappedItemPropertyChanged(propertyName);
        }

        protected override void OnPropertyChanged(string name)
        {
            base.OnPropertyChanged(name);
        }
    }
}
