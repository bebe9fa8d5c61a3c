/*
 * Adapts a ServerConfiguration to the serialization scheme. It keeps the alarm server's own
 * identity, the domain server identity, alarm points keyed by Id and the list of permission trees.
 * UpdateFromAlarmServerConfiguration copies data in from a ServerConfiguration, and
 * GetAlarmServerConfiguration builds a new one from the current state. ReadFrom and WriteTo use
 * these two methods to store that data as one nested element next to a separate identity element.
 * AlarmServerIdentity sits outside the nested element, so neither conversion method reads or sets
 * it.
 */
using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Configuration;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.AlarmServer.Shared.Definition;
using RALROVO.Core;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Access.Control;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.DataModel.Core
{
    /// <summary>
    /// Alarm server configuration
    /// </summary>
    public class AlarmServerConfiguration : IRalrovoSerializable
    {
        #region Xml Serializable

        public const string XML_NAMESPACE = "http://schemas.example/AlarmServer/Configuration";

        public const string XML_NODE_alarmServerConfiguration = "alarmServerConfiguration";

        public const string XML_NODE_alarmServerIdentity = "alarmServerIdentity";

        public const string XML_NODE_alarmServerData = "alarmServerData";

        public const string XML_NODE_alarms = "alarms";
        #endregion

        #region Properties

        #region Server

        private ServerIdentity m_DomainServerIdentity;

        public ServerIdentity DomainServerIdentity
        {
            get { return m_DomainServerIdentity; }
            set { m_DomainServerIdentity = value; }
        }

        #endregion Server

        #region AlarmServer

        private ServerIdentity m_AlarmServerIdentity;

        public ServerIdentity AlarmServerIdentity
        {
            get { return m_AlarmServerIdentity; }
            set { m_AlarmServerIdentity = value; }
        }

        /// <summary>
        /// Keyed by AlarmPoint.Id, as UpdateFromAlarmServerConfiguration fills it; the getter hands
        /// out the live dictionary, so callers can change its contents directly.
        /// </summary>
        private Dictionary<string, AlarmPoint> m_AlarmPoints = new Dictionary<string, AlarmPoint>();

        public Dictionary<string, AlarmPoint> AlarmPoints
        {
            get { return m_AlarmPoints; }
        }

        private IList<PermissionItemTree<AlarmPointTreeItem>> m_AlarmTrees = new List<PermissionItemTree<AlarmPointTreeItem>>();

        public IList<PermissionItemTree<AlarmPointTreeItem>> AlarmTrees
        {
            get { return m_AlarmTrees; }
            set
            {
                m_AlarmTrees = value;
            }
        }

        public void UpdateFromAlarmServerConfiguration(ServerConfiguration alarmServerConfiguration)
        {
            DomainServerIdentity = alarmServerConfiguration.DomainServer;

            // Clearing before refilling makes the dictionary mirror the source exactly;
            // Dictionary.Add throws ArgumentException if two source points share an Id.
            AlarmPoints.Clear();
            foreach (AlarmPoint alarmPoint in alarmServerConfiguration.AlarmPoints.GetAllAlarmPoints())
            {
                AlarmPoints.Add(alarmPoint.Id, alarmPoint);
            }            
            // Stores the reference returned by Items; this line makes no copy of the list.
            this.AlarmTrees = alarmServerConfiguration.AlarmTrees.Items;
        }

        /// <summary>
        /// Builds a fresh ServerConfiguration on each call; alarm points are added in Dictionary
        /// value order, which need not match the order they were inserted in.
        /// </summary>
        public ServerConfiguration GetAlarmServerConfiguration()
        {
            ServerConfiguration configuration = new ServerConfiguration();
            configuration.DomainServer = DomainServerIdentity;

            foreach (AlarmPoint value in AlarmPoints.Values)
            {
                configuration.AlarmPoints.Add(value);
            }

            foreach (PermissionItemTree<AlarmPointTreeItem> value in AlarmTrees)
                configuration.AlarmTrees.Add(value);

            return configuration;
        }
        #endregion AlarmServer

        #endregion Properties

        #region Xml Serializable

        public string DefaultName
        {
            get { return XML_NODE_alarmServerConfiguration; }
        }

        public void ReadFrom(IReader reader)
        {
            // Reads the identity before the nested data, the same order in which WriteTo writes
            // them.
            AlarmServerIdentity = reader.ReadObject<ServerIdentity>(XML_NAMESPACE, XML_NODE_alarmServerIdentity);
            // The nested ServerConfiguration goes straight through
            // UpdateFromAlarmServerConfiguration, so the alarm points and trees held before
            // ReadFrom are replaced.
            UpdateFromAlarmServerConfiguration(reader.ReadObject<ServerConfiguration>(XML_NAMESPACE, XML_NODE_alarmServerData));
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteObject(XML_NAMESPACE, XML_NODE_alarmServerIdentity, AlarmServerIdentity);
            writer.WriteObject(XML_NAMESPACE, XML_NODE_alarmServerData, GetAlarmServerConfiguration());
        }

        public static readonly Guid SerializationTypeGuid = new Guid("29412373-28D7-469b-981F-664E704F1D11");
        #endregion
    }
}
