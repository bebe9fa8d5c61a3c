// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Definition), a host library that is not rebuilt.

using System;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.Shared.Definition
{
    /// <summary>
    /// An alarm point as the server defines it: its name, its current record (whose Id is the point's id) and
    /// its metadata.
    /// </summary>
    public class AlarmPoint : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_name = "name";
        private const string XML_NODE_currentRecord = "currentRecord";
        private const string XML_LIST_metadata = "metadata";
        private const string XML_NODE_metadataItem = "metadataItem";

        private readonly AlarmPointMetadata m_Metadata = new AlarmPointMetadata();

        /// <summary>
        /// Empty alarm point, filled by ReadFrom.
        /// </summary>
        private AlarmPoint()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the point's name</param>
        /// <param name="currentRecord">its current record, whose Id is the point's id</param>
        public AlarmPoint(string name, AlarmRecord currentRecord)
        {
            Name = name;
            CurrentRecord = currentRecord;
        }

        /// <summary>
        /// The point's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The point's id, that of its current record.
        /// </summary>
        public string Id
        {
            get { return CurrentRecord.Id; }
        }

        /// <summary>
        /// The point's current record.
        /// </summary>
        public AlarmRecord CurrentRecord { get; set; }

        /// <summary>
        /// The point's metadata.
        /// </summary>
        public AlarmPointMetadata Metadata
        {
            get { return m_Metadata; }
        }

        public string DefaultName
        {
            get { return "alarmPoint"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
            CurrentRecord = reader.ReadObject<AlarmRecord>(XML_NAMESPACE, XML_NODE_currentRecord);
            m_Metadata.Clear();
            foreach (MetadataItem item in reader.ReadListOfObjects<MetadataItem>(XML_NAMESPACE, XML_LIST_metadata, XML_NODE_metadataItem, new MetadataItem[0]))
            {
                m_Metadata.Set(item);
            }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteObject(XML_NAMESPACE, XML_NODE_currentRecord, CurrentRecord);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_metadata, XML_NODE_metadataItem, m_Metadata.MetadataList);
        }
    }
}
