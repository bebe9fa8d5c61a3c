/*
 * Exposes one metadata entry's key and value for binding, writing each edit into the wrapped item
 * before announcing it.
 */
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel.View
{
    /// <summary>
    /// Wraps one metadata entry; edits are written straight into it.
    /// </summary>
    public class MetadataItemViewModel : ViewModelBase
    {
        private MetadataItem m_MetadataItem;

        public MetadataItem MetadataItem
        {
            get { return m_MetadataItem; }
        }

        public string Key
        {
            get { return m_MetadataItem.Key; }
            set
            {
                // The item is updated before the notice, so a listener reading Key sees the new
                // value.
                m_MetadataItem.Key = value;
                RaisePropertyChanged("Key");
            }
        }

        public string Value
        {
            get { return m_MetadataItem.Value; }
            set
            {
                m_MetadataItem.Value = value;
                RaisePropertyChanged("Value");
            }
        }

        public MetadataItemViewModel(MetadataItem metadataItem)
        {
            // No null check is made here, so Key and Value need a non-null item.
            m_MetadataItem = metadataItem;
        }
    }
}
