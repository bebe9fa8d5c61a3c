/*
 * Client-side model of one alarm point: it holds the point's name, owners, metadata and a copy of
 * every field of its current alarm record, each exposed as a property that raises change
 * notifications. Both Update overloads copy all fields and then raise AlarmPointUpdatedEvent,
 * which is what AlarmNotifier listens to. When the instance is activated, it subscribes to the
 * AlarmPointsUpdater's record and metadata events. It then applies online records with its own Id
 * that are not older than its current one, and keeps its metadata dictionary in step. PassiveMode,
 * which only the snapshot constructor turns on, silences most property notifications.
 * GetAlarmPoint and GetAlarmRecord convert back to the shared definition types, while
 * serialization carries only the id and the name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Specialized;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.AlarmServer.Shared.Definition;
using RALROVO.DataModel;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.AlarmServer.Shared;
using System.Linq;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class AlarmPoint : DataModelBase, IRalrovoSerializable
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public static readonly Guid SerializationTypeGuid = new Guid("8CECDBE5-3BA1-4b41-8C9E-99F0FBAE428C");
        public const string XML_ATTRIBUTE_name = "name";
        public const string XML_ATTRIBUTE_id = "id";
        public const string XML_NODE_alarmPoint = "alarmPoint";


        #region Fields

        /// <summary>
        /// Source of record and metadata updates. It is null for instances built without an
        /// updater, and then activation subscribes to nothing.
        /// </summary>
        protected AlarmPointsUpdater m_AlarmPointsRecordUpdater;
        /// <summary>
        /// These handler fields are set only by the constructors that take an updater, and
        /// OnActivated and OnDeactivated use them to attach and detach.
        /// </summary>
        protected EventHandler<AlarmRecordUpdatedEventArgs> m_AlarmRecordUpdatedEventHandler;
        protected EventHandler<MetadataUpdatedEventArgs> m_MetadataUpdatedEventHandler;

        private string m_Id = string.Empty;
        private string m_Name = string.Empty;
        private AlarmState m_GenericState;
        private AlarmCommand m_Command;
        private RecordFlags m_RecordFlags;
        private DateTime m_ClientChangeTime;
        private DateTime m_ServerReceptionTime;
        private string m_LogLine = string.Empty;
        private string m_ChangeMethod = string.Empty;
        private string m_User = string.Empty;
        private string m_SubmitterInstanceId = string.Empty;
        private string m_SubmitterInstanceName = string.Empty;
        private Guid m_SubmitterTypeId;
        private double m_Importance;
        private RecordKind m_Kind;
        private string m_ApplicationState = string.Empty;
        private string m_ApplicationTag = string.Empty;
        /// <summary>
        /// The first owner's ToString value becomes Path.
        /// </summary>
        private ObservableCollection<TreeDataModel> m_Owners = new ObservableCollection<TreeDataModel>();
        /// <summary>
        /// Keyed by metadata key. The parameterless constructor leaves it null.
        /// </summary>
        private Dictionary<string, MetadataItem> m_MetadataDictionary;
        private string m_RecordUniqueId = string.Empty;
        private AlarmSequence m_AlarmSequence;
        /// <summary>
        /// When true, most setters skip RaisePropertyChanged. Update still raises
        /// AlarmPointUpdatedEvent either way.
        /// </summary>
        private bool m_PassiveMode;

        #endregion

        #region Properties

        /// <summary>
        /// Incoming records and metadata changes are matched against this value.
        /// </summary>
        public string Id
        {
            get { return m_Id; }
            set
            {
                var oldValue = m_Id;
                m_Id = value;
                if (!PassiveMode)
                    RaisePropertyChanged("Id", oldValue);
            }
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                var oldValue = m_Name;
                m_Name = value;
                if (!PassiveMode)
                    RaisePropertyChanged("Name", oldValue);
            }
        }

        public Dictionary<string, MetadataItem> MetadataDictionary
        {
            get { return m_MetadataDictionary; }
            private set { m_MetadataDictionary = value; }
        }

        /// <summary>
        /// SetValue m_GenericState and raise RaisePropertyChanged event
        /// </summary>
        public AlarmState GenericState
        {
            get { return m_GenericState; }
            set
            {
                var oldValue = m_GenericState;
                m_GenericState = value;
                if (!PassiveMode)
                    RaisePropertyChanged("GenericState");
            }
        }

        public AlarmCommand Command
        {
            get { return m_Command; }
            private set
            {
                var oldValue = m_Command;
                m_Command = value;
                if (!PassiveMode)
                    RaisePropertyChanged("Command", oldValue);
            }
        }

        public RecordFlags RecordFlags
        {
            get { return m_RecordFlags; }
            private set
            {
                m_RecordFlags = value;
                if (!PassiveMode)
                    RaisePropertyChanged("RecordFlags");
            }
        }

        /// <summary>
        /// True when masking Command with Acknowledge gives a value above None.
        /// </summary>
        public bool Command_IsAcknowledge
        {
            get { return (Command & AlarmCommand.Acknowledge) > AlarmCommand.None; }
        }

        public bool Command_IsReset
        {
            get { return (Command & AlarmCommand.Reset) > AlarmCommand.None; }
        }

        /// <summary>
        /// True when neither the Acknowledge bit nor the Reset bit is set, whatever other bits are
        /// present. AlarmNotifier uses it to decide whether to queue the point.
        /// </summary>
        public bool Command_IsNoCommand
        {
            get { return !Command_IsAcknowledge && !Command_IsReset; }
        }

        public DateTime ClientChangeTime
        {
            get { return m_ClientChangeTime; }
            set
            {
                m_ClientChangeTime = value;
                if (!PassiveMode)
                    RaisePropertyChanged("ClientChangeTime");
            }
        }

        public DateTime ServerReceptionTime
        {
            get { return m_ServerReceptionTime; }
            set
            {
                m_ServerReceptionTime = value;
                if (!PassiveMode)
                    RaisePropertyChanged("ServerReceptionTime");
            }
        }

        public string LogLine
        {
            get { return m_LogLine; }
            private set
            {
                m_LogLine = value;
                if (!PassiveMode)
                    RaisePropertyChanged("LogLine");
            }
        }

        public string ChangeMethod
        {
            get { return m_ChangeMethod; }
            private set
            {
                m_ChangeMethod = value;
                if (!PassiveMode)
                    RaisePropertyChanged("ChangeMethod");
            }
        }

        public string User
        {
            get { return m_User; }
            private set
            {
                m_User = value;
                if (!PassiveMode)
                    RaisePropertyChanged("User");
            }
        }

        public string SubmitterInstanceId
        {
            get { return m_SubmitterInstanceId; }
            private set
            {
                m_SubmitterInstanceId = value;
                if (!PassiveMode)
                    RaisePropertyChanged("SubmitterInstanceId");
            }
        }

        public Guid SubmitterTypeId
        {
            get { return m_SubmitterTypeId; }
            set
            {
                m_SubmitterTypeId = value;
                if (!PassiveMode)
                    RaisePropertyChanged("SubmitterTypeId");
            }
        }

        public string SubmitterInstanceName
        {
            get { return m_SubmitterInstanceName; }
            set
            {
                m_SubmitterInstanceName = value;
                if (!PassiveMode)
                    RaisePropertyChanged("SubmitterInstanceName");
            }
        }

        public double Importance
        {
            get { return m_Importance; }
            private set
            {
                m_Importance = value;
                if (!PassiveMode)
                    RaisePropertyChanged("Importance");
            }
        }

        public RecordKind Kind
        {
            get { return m_Kind; }
            private set
            {
                m_Kind = value;
                if (!PassiveMode)
                    RaisePropertyChanged("Kind");
            }
        }

        public string ApplicationState
        {
            get { return m_ApplicationState; }
            private set
            {
                m_ApplicationState = value;
                if (!PassiveMode)
                    RaisePropertyChanged("ApplicationState");
            }
        }

        public string ApplicationTag
        {
            get { return m_ApplicationTag; }
            private set
            {
                m_ApplicationTag = value;
                if (!PassiveMode)
                    RaisePropertyChanged("ApplicationTag");
            }
        }

        public ObservableCollection<TreeDataModel> Owners
        {
            get { return m_Owners; }
            private set
            {
                m_Owners = value;
            }
        }

        /// <summary>
        /// Computed on every read. Its change notification comes from Owners_CollectionChanged, not
        /// from a setter.
        /// </summary>
        public string Path
        {
            get { return GetFirstPath(Owners); }
        }

        public string RecordUniqueId
        {
            get { return m_RecordUniqueId; }
            private set
            {
                m_RecordUniqueId = value;
                if (!PassiveMode)
                    RaisePropertyChanged("RecordUniqueId");
            }
        }

        public AlarmSequence AlarmSequence
        {
            get { return m_AlarmSequence; }
            set
            {
                m_AlarmSequence = value;
                RaisePropertyChanged("AlarmSequence");
            }
        }

        public bool PassiveMode
        {
            get { return m_PassiveMode; }
            private set { m_PassiveMode = value; }
        }

        #endregion

        #region Events

        public event EventHandler<AlarmPointUpdatedEventArgs> AlarmPointUpdatedEvent;

        #endregion

        #region Constructors

        public AlarmPoint() { }

        /// <summary>
        /// Update runs before anything can subscribe, so the AlarmPointUpdatedEvent it raises has
        /// no listeners yet. Each metadata key is also registered with MetadataKeys. A duplicate
        /// key in the source list makes Dictionary.Add throw.
        /// </summary>
        public AlarmPoint(Shared.Definition.AlarmPoint alarmPoint, AlarmPointsUpdater alarmPointsRecordUpdater)
        {
            m_AlarmPointsRecordUpdater = alarmPointsRecordUpdater;

            m_AlarmRecordUpdatedEventHandler = OnAlarmRecordUpdated;
            m_MetadataUpdatedEventHandler = OnMetadataUpdated;

            Name = alarmPoint.Name;
            Update(alarmPoint.CurrentRecord);

            Owners.CollectionChanged += Owners_CollectionChanged;

            MetadataDictionary = new Dictionary<string, MetadataItem>();
            foreach (MetadataItem mi in alarmPoint.Metadata.MetadataList)
            {
                MetadataKeys.AddMetadataKey(mi.Key);
                MetadataDictionary.Add(mi.Key, mi);
            }
        }

        /// <summary>
        /// Copies the record fields and rebuilds the metadata dictionary through
        /// Update(AlarmPoint), binding the copy to the given updater. Owners are not copied, so the
        /// new instance starts with an empty owner list.
        /// </summary>
        public AlarmPoint(AlarmPoint alarmPoint, AlarmPointsUpdater alarmPointsRecordUpdater)
        {
            m_AlarmPointsRecordUpdater = alarmPointsRecordUpdater;

            m_AlarmRecordUpdatedEventHandler = OnAlarmRecordUpdated;
            m_MetadataUpdatedEventHandler = OnMetadataUpdated;

            Name = alarmPoint.Name;
            Update(alarmPoint);

            Owners.CollectionChanged += Owners_CollectionChanged;
        }

        /// <summary>
        /// No updater is kept, so activating this instance subscribes to nothing.
        /// </summary>
        public AlarmPoint(string name, AlarmRecord alarmRecord)
        {
            Name = name;
            Update(alarmRecord);

            MetadataDictionary = new Dictionary<string, MetadataItem>();
            Owners.CollectionChanged += Owners_CollectionChanged;
        }

        /// <summary>
        /// Builds a snapshot of a point for a given record. PassiveMode is set first, so the
        /// setters called below raise no property notifications. Owners and MetadataDictionary are
        /// shared with the source point, not copied, so changes made through either instance show
        /// in both.
        /// </summary>
        public AlarmPoint(AlarmPoint alarmPoint, AlarmRecord alarmRecord)
        {
            PassiveMode = true;

            Name = alarmPoint.Name;
            Update(alarmRecord);

            Owners = alarmPoint.Owners;
            Owners.CollectionChanged += Owners_CollectionChanged;

            MetadataDictionary = alarmPoint.MetadataDictionary;
        }

        #endregion

        /// <summary>
        /// The previous Path is taken from the removed items. For an Add, OldItems is null, so the
        /// old value passed is an empty string.
        /// </summary>
        private void Owners_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Path", GetFirstPath(e.OldItems));
        }

        /// <summary>
        /// A record is accepted only if it is an online update with the same Id and a
        /// ClientChangeTime equal to or later than the current one. A record one second older is
        /// ignored; a record with the same time is applied again.
        /// </summary>
        protected virtual void OnAlarmRecordUpdated(object sender, AlarmRecordUpdatedEventArgs e)
        {
            if (e.UpdateType == AlarmRecordUpdateType.Online && Id == e.AlarmRecord.Id && ClientChangeTime <= e.AlarmRecord.ClientChangeTime)
            {
                Update(e.AlarmRecord);
            }
        }

        /// <summary>
        /// Needs MetadataDictionary to be non-null. When a key already exists, the stored
        /// MetadataItem's Value is changed in place, so snapshots that share the dictionary see the
        /// change too. The notification is raised whatever PassiveMode is.
        /// </summary>
        protected virtual void OnMetadataUpdated(object sender, MetadataUpdatedEventArgs e)
        {
            if (Id == e.MetadataChangeItem.AlarmPointId)
            {
                // A remove drops the key; any other change updates the existing item or adds it.
                if (e.MetadataChangeItem.Remove)
                {
                    if (MetadataDictionary.ContainsKey(e.MetadataChangeItem.Item.Key))
                        MetadataDictionary.Remove(e.MetadataChangeItem.Item.Key);
                }
                else if (MetadataDictionary.ContainsKey(e.MetadataChangeItem.Item.Key))
                {
                    MetadataDictionary[e.MetadataChangeItem.Item.Key].Value = e.MetadataChangeItem.Item.Value;
                }
                else
                {
                    MetadataKeys.AddMetadataKey(e.MetadataChangeItem.Item.Key);
                    MetadataDictionary.Add(e.MetadataChangeItem.Item.Key, e.MetadataChangeItem.Item);
                }

                RaisePropertyChanged("MetadataDictionary");
            }
        }

        #region Methods

        /// <summary>
        /// GenericState is wrapped through AlarmState.GetWrapper, and RecordUniqueId comes from the
        /// record's GetUniqueId. Metadata is left as it is. The event is raised last, so handlers
        /// see every field already set.
        /// </summary>
        public virtual void Update(AlarmRecord alarmRecord)
        {
            Id = alarmRecord.Id;
            GenericState = AlarmState.GetWrapper(alarmRecord.GenericState);
            Command = alarmRecord.Command;
            RecordFlags = alarmRecord.RecordFlags;
            ClientChangeTime = alarmRecord.ClientChangeTime;
            ServerReceptionTime = alarmRecord.ServerReceptionTime;
            LogLine = alarmRecord.LogLine;
            ChangeMethod = alarmRecord.ChangeMethod;
            User = alarmRecord.User;
            SubmitterInstanceId = alarmRecord.SubmitterInstanceId;
            SubmitterInstanceName = alarmRecord.SubmitterInstanceName;
            SubmitterTypeId = alarmRecord.SubmitterTypeId;
            Importance = alarmRecord.Importance;
            Kind = alarmRecord.Kind;
            ApplicationState = alarmRecord.ApplicationState;
            ApplicationTag = alarmRecord.ApplicationTag;
            RecordUniqueId = alarmRecord.GetUniqueId();

            OnAlarmPointUpdated(new AlarmPointUpdatedEventArgs(this));
        }

        /// <summary>
        /// GenericState is copied by reference, so both points hold the same wrapper. The metadata
        /// dictionary is replaced by a new one that holds the same items, which ends any sharing
        /// with snapshot instances. If the source dictionary is null, iterating its Values throws.
        /// </summary>
        public virtual void Update(AlarmPoint alarmPoint)
        {
            Id = alarmPoint.Id;
            GenericState = alarmPoint.GenericState;
            Command = alarmPoint.Command;
            RecordFlags = alarmPoint.RecordFlags;
            ClientChangeTime = alarmPoint.ClientChangeTime;
            ServerReceptionTime = alarmPoint.ServerReceptionTime;
            LogLine = alarmPoint.LogLine;
            ChangeMethod = alarmPoint.ChangeMethod;
            User = alarmPoint.User;
            SubmitterInstanceId = alarmPoint.SubmitterInstanceId;
            SubmitterInstanceName = alarmPoint.SubmitterInstanceName;
            SubmitterTypeId = alarmPoint.SubmitterTypeId;
            Importance = alarmPoint.Importance;
            Kind = alarmPoint.Kind;
            ApplicationState = alarmPoint.ApplicationState;
            ApplicationTag = alarmPoint.ApplicationTag;
            RecordUniqueId = alarmPoint.RecordUniqueId;

            MetadataDictionary = new Dictionary<string, MetadataItem>();
            foreach (MetadataItem mi in alarmPoint.MetadataDictionary.Values)
            {
                MetadataDictionary.Add(mi.Key, mi);
            }

            OnAlarmPointUpdated(new AlarmPointUpdatedEventArgs(this));
        }

        /// <summary>
        /// Cached result of GetAlarmPoint. It is rebuilt only when it is missing or its Id differs
        /// from this point's Id; otherwise the same instance is returned and overwritten on every
        /// call.
        /// </summary>
        private Shared.Definition.AlarmPoint m_UniqueAlarmPoint;
        /// <summary>
        /// Creates <see cref="Shared.Definition.AlarmPoint"/>
        /// </summary>
        /// <returns><see cref="Shared.Definition.AlarmPoint"/>from AlarmPoint</returns>
        public Shared.Definition.AlarmPoint GetAlarmPoint()
        {
            if (m_UniqueAlarmPoint == null || m_UniqueAlarmPoint.Id != Id)
            {
                AlarmRecord alarmRecord = new AlarmRecord(Id, ClientChangeTime, ServerReceptionTime, GenericState.Value, Command, RecordFlags,
                    Importance, Kind, ChangeMethod, User, SubmitterInstanceId, SubmitterInstanceName, SubmitterTypeId, ApplicationState, ApplicationTag, LogLine);
                m_UniqueAlarmPoint = new Shared.Definition.AlarmPoint(Name, alarmRecord);
            }

            m_UniqueAlarmPoint.Name = Name;
            // Metadata is cleared before being refilled, so keys removed from this point do not
            // linger on the cached object.
            m_UniqueAlarmPoint.Metadata.Clear();
            foreach (var m in MetadataDictionary.Values)
            {
                m_UniqueAlarmPoint.Metadata.Set(m);
            }

            // CurrentRecord is replaced on every call, so the returned object reflects the current
            // property values even when the cached instance is reused.
            m_UniqueAlarmPoint.CurrentRecord = new AlarmRecord(Id, ClientChangeTime, ServerReceptionTime, GenericState.Value, Command, RecordFlags,
                    Importance, Kind, ChangeMethod, User, SubmitterInstanceId, SubmitterInstanceName, SubmitterTypeId, ApplicationState, ApplicationTag, LogLine);

            return m_UniqueAlarmPoint;
        }

        /// <summary>
        /// Creates <see cref="AlarmRecord"/>
        /// </summary>
        /// <returns><see cref="AlarmRecord"/>from AlarmPoint</returns>
        public AlarmRecord GetAlarmRecord()
        {
            // Builds a new record on every call, with nothing cached. The argument order matches
            // the one used in GetAlarmPoint.
            return new AlarmRecord(Id, ClientChangeTime, ServerReceptionTime, GenericState.Value, Command, RecordFlags,
                Importance, Kind, ChangeMethod, User, SubmitterInstanceId, SubmitterInstanceName, SubmitterTypeId, ApplicationState, ApplicationTag, LogLine);
        }

        /// <summary>
        /// Subscription happens on activation, so a point receives no server updates until it has
        /// been activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            if (m_AlarmPointsRecordUpdater != null)
            {
                m_AlarmPointsRecordUpdater.AlarmRecordUpdatedEvent += m_AlarmRecordUpdatedEventHandler;
                m_AlarmPointsRecordUpdater.MetadataUpdatedEvent += m_MetadataUpdatedEventHandler;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (m_AlarmPointsRecordUpdater != null)
            {
                m_AlarmPointsRecordUpdater.AlarmRecordUpdatedEvent -= m_AlarmRecordUpdatedEventHandler;
                m_AlarmPointsRecordUpdater.MetadataUpdatedEvent -= m_MetadataUpdatedEventHandler;
            }
        }

        /// <summary>
        /// Handlers run synchronously on the thread that called Update. For AlarmNotifier, that is
        /// the thread on which its enqueue logic runs.
        /// </summary>
        private void OnAlarmPointUpdated(AlarmPointUpdatedEventArgs e)
        {
            if (AlarmPointUpdatedEvent != null)
                AlarmPointUpdatedEvent(this, e);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Returns an empty string for a null or empty list; otherwise returns the first element's
        /// ToString value.
        /// </summary>
        private string GetFirstPath(IList owners)
        {
            if (owners != null && owners.Count > 0)
            {
                return owners[0].ToString();
            }

            return string.Empty;
        }

        #endregion

        #region IRalrovoSerializable Member

        public string DefaultName
        {
            get { return XML_NODE_alarmPoint; }
        }

        /// <summary>
        /// Only id and name are read, and each defaults to an empty string when missing. The record
        /// fields keep their defaults and MetadataDictionary stays as it was.
        /// </summary>
        public void ReadFrom(IReader reader)
        {
            Id = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_id, string.Empty);
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        /// <summary>
        /// Writes the same two attributes that ReadFrom reads.
        /// </summary>
        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_id, Id);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
        }

        #endregion
    }
}
