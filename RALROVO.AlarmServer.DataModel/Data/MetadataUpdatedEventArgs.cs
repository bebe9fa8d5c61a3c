/*
 * Event data that carries one MetadataChangeItem, set by the constructor and replaceable through
 * the public setter.
 */
using System;
using RALROVO.AlarmServer.Shared.Data;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class MetadataUpdatedEventArgs : EventArgs
    {
        private MetadataChangeItem m_MetadataChangeItem;

        public MetadataChangeItem MetadataChangeItem
        {
            get { return m_MetadataChangeItem; }
            set { m_MetadataChangeItem = value; }
        }

        public MetadataUpdatedEventArgs(MetadataChangeItem metadataChangeItem)
        {
            m_MetadataChangeItem = metadataChangeItem;
        }
    }
}
