// Stand-in for the alarm server's permission-tree types (RALROVO.Core.Access.Tree), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using System.Linq;
using RALROVO.Core.Collections.Tree;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Access.Tree
{
    /// <summary>
    /// A named tree of permission items. A derived class gives the type id with SerializationGuidAttribute.
    /// </summary>
    public class PermissionItemTree<T> : IRalrovoSerializable where T : PermissionTreeItem
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_id = "id";
        private const string XML_ATTRIBUTE_name = "name";
        private const string XML_ATTRIBUTE_definesRights = "definesRights";
        private const string XML_LIST_rootNodes = "rootNodes";
        private const string XML_NODE_treeNode = "treeNode";

        private readonly List<TreeNode<T>> m_RootNodes = new List<TreeNode<T>>();

        /// <summary>
        /// Empty tree.
        /// </summary>
        public PermissionItemTree()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">the tree's id</param>
        /// <param name="name">the tree's name</param>
        /// <param name="definesRights">whether the tree's permissions decide what users may do</param>
        public PermissionItemTree(string id, string name, bool definesRights)
        {
            Id = id;
            Name = name;
            DefinesRights = definesRights;
        }

        /// <summary>
        /// The tree's id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The tree's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether the tree's permissions decide what users may do.
        /// </summary>
        public bool DefinesRights { get; set; }

        /// <summary>
        /// The nodes at the top of the tree.
        /// </summary>
        public IList<TreeNode<T>> RootNodes
        {
            get { return m_RootNodes; }
        }

        public string DefaultName
        {
            get { return "permissionItemTree"; }
        }

        public Guid TypeId
        {
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void ReadFrom(IReader reader)
        {
            Id = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_id, string.Empty);
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
            DefinesRights = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_definesRights, false);
            m_RootNodes.Clear();
            foreach (TreeNodeSerializable<T> node in reader.ReadListOfObjects<TreeNodeSerializable<T>>(XML_NAMESPACE, XML_LIST_rootNodes, XML_NODE_treeNode, new TreeNodeSerializable<T>[0]))
            {
                m_RootNodes.Add(node.TreeNode);
            }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_id, Id);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_definesRights, DefinesRights);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_rootNodes, XML_NODE_treeNode, m_RootNodes.Select(node => new TreeNodeSerializable<T>(node)));
        }
    }
}
