// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Definition), a host library that is not rebuilt.

using System.Collections.Generic;
using RALROVO.AlarmServer.Shared.Data;

namespace RALROVO.AlarmServer.Shared.Definition
{
    /// <summary>
    /// The metadata of an alarm point: one item per key, in the order the keys were first set.
    /// </summary>
    public class AlarmPointMetadata
    {
        private readonly List<MetadataItem> m_MetadataList = new List<MetadataItem>();

        /// <summary>
        /// The items.
        /// </summary>
        public IList<MetadataItem> MetadataList
        {
            get { return m_MetadataList.AsReadOnly(); }
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            m_MetadataList.Clear();
        }

        /// <summary>
        /// Sets an item, replacing the item of the same key.
        /// </summary>
        public void Set(MetadataItem item)
        {
            int index = m_MetadataList.FindIndex(existing => existing.Key == item.Key);
            if (index < 0)
            {
                m_MetadataList.Add(item);
            }
            else
            {
                m_MetadataList[index] = item;
            }
        }
    }
}
