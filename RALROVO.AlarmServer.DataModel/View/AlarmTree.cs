/*
 * Wraps a Data.AlarmTree as a bindable view node that stores per-tree totals but never computes
 * them. GenericStateCounterVisitor writes the four state counters and LastAlarmVisitor writes
 * LastAlarmPoint, in each case after reading the same values from the views of child folders and
 * trees. A tree's totals are therefore only as current as its children's views. Every setter
 * reports the change through the base class's RaisePropertyChanged.
 */
using RALROVO.DataModel;
using RALROVO.Core.VisitorPattern;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel.WrapperViews;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class AlarmTree : TreeDataModel
    {
        /// <summary>
        /// The counter and LastAlarmPoint setters raise a change notification on every assignment,
        /// even when the new value equals the old one.
        /// </summary>
        private int m_AlarmPointsCount;
        private AlarmPoint m_LastAlarmPoint;
        private int m_IsActiveCount;
        private int m_IsAcknowledgedCount;
        private int m_IsMemoryCount;
        private int m_IsOkCount;
        /// <summary>
        /// IsExpanded and IsSelected notify only on a real change, so assigning the current value
        /// again sends nothing.
        /// </summary>
        private bool m_IsExpanded;
        private bool m_IsSelected;


        /// <summary>
        /// Typed reference to the same data object that the base constructor receives as its
        /// wrapped item.
        /// </summary>
        private Data.AlarmTree alarmTree;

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
		/// The base class takes the data object as the wrapped item; this constructor only keeps
		/// the typed copy of the reference.
		/// </summary>
		public AlarmTree(Data.AlarmTree alarmTree) : base(alarmTree)
        {
            this.alarmTree = alarmTree;
        }

        /// <summary>
        /// Both overrides only forward to the base class, so wrapped-item and own property changes
        /// behave exactly as in TreeDataModel.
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
