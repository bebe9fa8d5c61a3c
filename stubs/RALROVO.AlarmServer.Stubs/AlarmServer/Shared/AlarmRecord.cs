// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared), a host library that is not rebuilt.

using System;
using System.Globalization;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.Shared
{
    /// <summary>
    /// One state of an alarm point, or a command on it, with when, how and by whom it came about.
    /// Times are UTC.
    /// </summary>
    public class AlarmRecord : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

        /// <summary>
        /// Empty record.
        /// </summary>
        public AlarmRecord()
        {
        }

        /// <summary>
        /// Constructor, one argument per property.
        /// </summary>
        public AlarmRecord(string id, DateTime clientChangeTime, DateTime serverReceptionTime, State genericState, AlarmCommand command, RecordFlags flags,
            double importance, RecordKind kind, string changeMethod, string user, string submitterInstanceId, string submitterInstanceName,
            Guid submitterTypeId, string applicationState, string applicationTag, string logLine)
        {
            Id = id;
            ClientChangeTime = clientChangeTime;
            ServerReceptionTime = serverReceptionTime;
            GenericState = genericState;
            Command = command;
            RecordFlags = flags;
            Importance = importance;
            Kind = kind;
            ChangeMethod = changeMethod;
            User = user;
            SubmitterInstanceId = submitterInstanceId;
            SubmitterInstanceName = submitterInstanceName;
            SubmitterTypeId = submitterTypeId;
            ApplicationState = applicationState;
            ApplicationTag = applicationTag;
            LogLine = logLine;
        }

        /// <summary>
        /// The alarm point's id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// When the state changed at its source.
        /// </summary>
        public DateTime ClientChangeTime { get; set; }

        /// <summary>
        /// When the server received the record.
        /// </summary>
        public DateTime ServerReceptionTime { get; set; }

        /// <summary>
        /// The state.
        /// </summary>
        public State GenericState { get; set; }

        /// <summary>
        /// The command the record carries.
        /// </summary>
        public AlarmCommand Command { get; set; }

        /// <summary>
        /// Marks on the record.
        /// </summary>
        public RecordFlags RecordFlags { get; set; }

        /// <summary>
        /// How important the alarm is.
        /// </summary>
        public double Importance { get; set; }

        /// <summary>
        /// Where the record comes from.
        /// </summary>
        public RecordKind Kind { get; set; }

        /// <summary>
        /// How the change was made, such as the program that made it.
        /// </summary>
        public string ChangeMethod { get; set; }

        /// <summary>
        /// The user who made the change.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// The id of the instance that submitted the record.
        /// </summary>
        public string SubmitterInstanceId { get; set; }

        /// <summary>
        /// The name of the instance that submitted the record.
        /// </summary>
        public string SubmitterInstanceName { get; set; }

        /// <summary>
        /// The type of the instance that submitted the record.
        /// </summary>
        public Guid SubmitterTypeId { get; set; }

        /// <summary>
        /// The submitting application's own state.
        /// </summary>
        public string ApplicationState { get; set; }

        /// <summary>
        /// The submitting application's own tag.
        /// </summary>
        public string ApplicationTag { get; set; }

        /// <summary>
        /// The line written to the message log.
        /// </summary>
        public string LogLine { get; set; }

        /// <summary>
        /// Whether an operator has something to acknowledge: the alarm is active or waits in memory, and is not
        /// acknowledged yet.
        /// </summary>
        public bool MakesSenseToBeAcknowledged()
        {
            return (GenericState & (State.Active | State.Memory)) != State.None && (GenericState & State.Acknowledged) == State.None;
        }

        /// <summary>
        /// Whether an operator has something to reset: the alarm waits in memory.
        /// </summary>
        public bool MakesSenseToBeReset()
        {
            return (GenericState & State.Memory) != State.None;
        }

        public string DefaultName
        {
            get { return "alarmRecord"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Id = reader.ReadValueAsAttribute(XML_NAMESPACE, "id", string.Empty);
            ClientChangeTime = ReadTime(reader, "clientChangeTime");
            ServerReceptionTime = ReadTime(reader, "serverReceptionTime");
            GenericState = reader.ReadValueAsAttribute(XML_NAMESPACE, "genericState", State.Unknown);
            Command = reader.ReadValueAsAttribute(XML_NAMESPACE, "command", AlarmCommand.None);
            RecordFlags = reader.ReadValueAsAttribute(XML_NAMESPACE, "recordFlags", RecordFlags.None);
            Importance = reader.ReadValueAsAttribute(XML_NAMESPACE, "importance", 0.0);
            Kind = reader.ReadValueAsAttribute(XML_NAMESPACE, "kind", RecordKind.Active);
            ChangeMethod = reader.ReadValueAsAttribute(XML_NAMESPACE, "changeMethod", string.Empty);
            User = reader.ReadValueAsAttribute(XML_NAMESPACE, "user", string.Empty);
            SubmitterInstanceId = reader.ReadValueAsAttribute(XML_NAMESPACE, "submitterInstanceId", string.Empty);
            SubmitterInstanceName = reader.ReadValueAsAttribute(XML_NAMESPACE, "submitterInstanceName", string.Empty);
            SubmitterTypeId = reader.ReadValueAsAttribute(XML_NAMESPACE, "submitterTypeId", Guid.Empty);
            ApplicationState = reader.ReadValueAsAttribute(XML_NAMESPACE, "applicationState", string.Empty);
            ApplicationTag = reader.ReadValueAsAttribute(XML_NAMESPACE, "applicationTag", string.Empty);
            LogLine = reader.ReadValueAsAttribute(XML_NAMESPACE, "logLine", string.Empty);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, "id", Id);
            // Times keep their ticks: a record's unique id is built from them.
            writer.WriteValueAsAttribute(XML_NAMESPACE, "clientChangeTime", ClientChangeTime.ToString("o", CultureInfo.InvariantCulture));
            writer.WriteValueAsAttribute(XML_NAMESPACE, "serverReceptionTime", ServerReceptionTime.ToString("o", CultureInfo.InvariantCulture));
            writer.WriteValueAsAttribute(XML_NAMESPACE, "genericState", GenericState);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "command", Command);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "recordFlags", RecordFlags);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "importance", Importance);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "kind", Kind);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "changeMethod", ChangeMethod);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "user", User);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "submitterInstanceId", SubmitterInstanceId);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "submitterInstanceName", SubmitterInstanceName);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "submitterTypeId", SubmitterTypeId);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "applicationState", ApplicationState);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "applicationTag", ApplicationTag);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "logLine", LogLine);
        }

        private static DateTime ReadTime(IReader reader, string name)
        {
            string text = reader.ReadValueAsAttribute(XML_NAMESPACE, name, string.Empty);
            return (text.Length == 0) ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
