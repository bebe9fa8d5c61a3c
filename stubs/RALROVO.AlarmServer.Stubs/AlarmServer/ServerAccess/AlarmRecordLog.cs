// Part of the stand-in for the alarm server (a host that is not rebuilt): the records it has received.

using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.Shared;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.ServerAccess
{
    /// <summary>
    /// Every record the server has applied, in the order it applied them; kept in the server's folder.
    /// </summary>
    internal class AlarmRecordLog : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_LIST_records = "records";
        private const string XML_NODE_alarmRecord = "alarmRecord";

        private readonly List<AlarmRecord> m_Records = new List<AlarmRecord>();

        public List<AlarmRecord> Records
        {
            get { return m_Records; }
        }

        public string DefaultName
        {
            get { return "alarmRecords"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            m_Records.AddRange(reader.ReadListOfObjects<AlarmRecord>(XML_NAMESPACE, XML_LIST_records, XML_NODE_alarmRecord, new AlarmRecord[0]));
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_records, XML_NODE_alarmRecord, m_Records);
        }
    }
}
