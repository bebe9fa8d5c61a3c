// Stand-in for the alarm server's permission-tree types (RALROVO.Core.Access.Tree), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using RALROVO.Core.Access.Control;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Access.Tree
{
    /// <summary>
    /// An item of a permission tree: its step of the path from the tree down, and the permissions given on it.
    /// </summary>
    public abstract class PermissionTreeItem : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_path = "path";
        private const string XML_LIST_permissionAssignments = "permissionAssignments";
        private const string XML_NODE_permissionAssignment = "permissionAssignment";

        private readonly List<PermissionAssignment> m_PermissionAssignments = new List<PermissionAssignment>();

        /// <summary>
        /// Empty item, filled by ReadFrom.
        /// </summary>
        protected PermissionTreeItem()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">the item's step of the path</param>
        protected PermissionTreeItem(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The item's step of the path from the tree down.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The permissions given on the item.
        /// </summary>
        public IList<PermissionAssignment> PermissionAssignments
        {
            get { return m_PermissionAssignments; }
        }

        /// <summary>
        /// Gives permissions on the item.
        /// </summary>
        public void AddPermissions(PermissionAssignment permissionAssignment)
        {
            m_PermissionAssignments.Add(permissionAssignment);
        }

        public abstract string DefaultName { get; }

        public abstract Guid TypeId { get; }

        public virtual void ReadFrom(IReader reader)
        {
            Path = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_path, string.Empty);
            m_PermissionAssignments.Clear();
            m_PermissionAssignments.AddRange(reader.ReadListOfObjects<PermissionAssignment>(XML_NAMESPACE, XML_LIST_permissionAssignments, XML_NODE_permissionAssignment, new PermissionAssignment[0]));
        }

        public virtual void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_path, Path);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_permissionAssignments, XML_NODE_permissionAssignment, m_PermissionAssignments);
        }
    }
}
