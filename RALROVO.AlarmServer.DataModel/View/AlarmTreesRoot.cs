/*
 * Wraps the Data.AlarmTreesRoot at the top of the alarm trees as a bindable view node with the
 * same totals that tree and folder views carry. The visitors fill its counters and LastAlarmPoint
 * from the views of the trees and folders directly beneath it. When those child views were visited
 * first, the root holds the overall figures. As in the other node views, every setter raises a
 * change notification through the base class.
 */
using RALROVO.DataModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel.WrapperViews;
using RALROVO.Core.VisitorPattern;


namespace RALROVO.AlarmServer.DataModel.View
{
    public class AlarmTreesRoot : TreeDataModel
    {
        /// <summary>
        /// Counter and LastAlarmPoint setters raise a notification on each assignment, without
        /// comparing against the stored value.
        /// </summary>
        private int m_AlarmPointsCount;
        private AlarmPoint m_LastAlarmPoint;
        private int m_IsActiveCount;
        private int m_IsAcknowledgedCount;
        private int m_IsMemoryCount;
        private int m_IsOkCount;
        /// <summary>
        /// These two flags raise a notification only when the assigned value differs from the
        /// stored one.
        /// </summary>
        private bool m_IsExpanded;
        private bool m_IsSelected;

        /// <summary>
        /// Concrete-typed reference to the root data object that is also handed to the base
        /// constructor.
        /// </summary>
        private Data.AlarmTreesRoot alarmTreesRoot;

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
		/// The root data object is passed on as the item that TreeDataModel wraps.
		/// </summary>
		public AlarmTreesRoot(Data.AlarmTreesRoot alarmTreesRoot) : base(alarmTreesRoot)
        {
            this.alarmTreesRoot = alarmTreesRoot;
        }

        /// <summary>
        /// Both overrides delegate straight to the base class.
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
