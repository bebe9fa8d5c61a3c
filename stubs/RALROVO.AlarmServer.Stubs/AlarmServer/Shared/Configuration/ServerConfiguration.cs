// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Configuration), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.Shared.Configuration
{
    /// <summary>
    /// What the alarm server is configured with: its alarm points, its alarm trees with their permissions, and
    /// the domain server that holds its users and groups.
    /// </summary>
    public class ServerConfiguration : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_NODE_domainServer = "domainServer";
        private const string XML_LIST_alarmPoints = "alarmPoints";
        private const string XML_NODE_alarmPoint = "alarmPoint";
        private const string XML_LIST_alarmTrees = "alarmTrees";
        private const string XML_NODE_alarmTree = "alarmTree";

        private readonly AlarmPointCollection m_AlarmPoints = new AlarmPointCollection();
        private readonly AlarmTreeCollection m_AlarmTrees = new AlarmTreeCollection();

        /// <summary>
        /// The domain server that holds the users and groups.
        /// </summary>
        public ServerIdentity DomainServer { get; set; }

        /// <summary>
        /// The alarm points.
        /// </summary>
        public AlarmPointCollection AlarmPoints
        {
            get { return m_AlarmPoints; }
        }

        /// <summary>
        /// The alarm trees.
        /// </summary>
        public AlarmTreeCollection AlarmTrees
        {
            get { return m_AlarmTrees; }
        }

        public string DefaultName
        {
            get { return "serverConfiguration"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            DomainServer = reader.ReadObject<ServerIdentity>(XML_NAMESPACE, XML_NODE_domainServer);
            foreach (Definition.AlarmPoint alarmPoint in reader.ReadListOfObjects<Definition.AlarmPoint>(XML_NAMESPACE, XML_LIST_alarmPoints, XML_NODE_alarmPoint, new Definition.AlarmPoint[0]))
            {
                m_AlarmPoints.Add(alarmPoint);
            }
            foreach (PermissionItemTree<AlarmPointTreeItem> alarmTree in reader.ReadListOfObjects<PermissionItemTree<AlarmPointTreeItem>>(XML_NAMESPACE, XML_LIST_alarmTrees, XML_NODE_alarmTree, new PermissionItemTree<AlarmPointTreeItem>[0]))
            {
                m_AlarmTrees.Add(alarmTree);
            }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteObject(XML_NAMESPACE, XML_NODE_domainServer, DomainServer);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_alarmPoints, XML_NODE_alarmPoint, m_AlarmPoints.GetAllAlarmPoints());
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_alarmTrees, XML_NODE_alarmTree, m_AlarmTrees.Items);
        }
    }

    /// <summary>
    /// The alarm points of a configuration, in the order they were added.
    /// </summary>
    public class AlarmPointCollection
    {
        private readonly List<Definition.AlarmPoint> m_AlarmPoints = new List<Definition.AlarmPoint>();

        /// <summary>
        /// Every alarm point.
        /// </summary>
        public IEnumerable<Definition.AlarmPoint> GetAllAlarmPoints()
        {
            return m_AlarmPoints.AsReadOnly();
        }

        /// <summary>
        /// Adds an alarm point.
        /// </summary>
        public void Add(Definition.AlarmPoint alarmPoint)
        {
            m_AlarmPoints.Add(alarmPoint);
        }
    }

    /// <summary>
    /// The alarm trees of a configuration.
    /// </summary>
    public class AlarmTreeCollection
    {
        private readonly List<PermissionItemTree<AlarmPointTreeItem>> m_Items = new List<PermissionItemTree<AlarmPointTreeItem>>();

        /// <summary>
        /// The trees, in the order they were added.
        /// </summary>
        public IList<PermissionItemTree<AlarmPointTreeItem>> Items
        {
            get { return m_Items; }
        }

        /// <summary>
        /// Adds a tree.
        /// </summary>
        public void Add(PermissionItemTree<AlarmPointTreeItem> alarmTree)
        {
            m_Items.Add(alarmTree);
        }
    }
}
