/*
 * Wraps a single Data.AlarmTreeItem, a leaf of the alarm tree, adding only a selection flag. It
 * holds no counters, because the visitors read the item's state straight from the data object.
 */
using RALROVO.DataModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel.WrapperViews;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class AlarmTreeItem : TreeDataModel
    {
        private Data.AlarmTreeItem alarmTreeItem;


        /// <summary>
        /// Backing field for IsSelected, which notifies only when the value changes.
        /// </summary>
        private bool m_IsSelected;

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

		public AlarmTreeItem(Data.AlarmTreeItem alarmTreeItem) : base(alarmTreeItem)
        {
            this.alarmTreeItem = alarmTreeItem;
        }

        /// <summary>
        /// These overrides forward to the base class unchanged.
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
