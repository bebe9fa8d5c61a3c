using System;
using System.Collections.Generic;
using System.Linq;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Collections.Tree
{
    /// <summary>
    /// Serializable form of a tree node with everything under it. A derived class gives the type
    /// id with SerializationGuidAttribute.
    /// </summary>
    public class TreeNodeSerializable<T> : IRalrovoSerializable where T : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_NODE_treeNode = "treeNode";
        private const string XML_NODE_item = "item";
        private const string XML_LIST_subNodes = "subNodes";

        /// <summary>
        /// Empty node, filled by ReadFrom.
        /// </summary>
        public TreeNodeSerializable()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="treeNode">the node to serialize</param>
        public TreeNodeSerializable(TreeNode<T> treeNode)
        {
            TreeNode = treeNode;
        }

        /// <summary>
        /// The node with everything under it.
        /// </summary>
        public TreeNode<T> TreeNode { get; private set; }

        public string DefaultName
        {
            get { return XML_NODE_treeNode; }
        }

        public Guid TypeId
        {
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void ReadFrom(IReader reader)
        {
            TreeNode = new TreeNode<T>(reader.ReadObject<T>(XML_NAMESPACE, XML_NODE_item));
            foreach (TreeNodeSerializable<T> subNode in reader.ReadListOfObjects<TreeNodeSerializable<T>>(XML_NAMESPACE, XML_LIST_subNodes, XML_NODE_treeNode, new TreeNodeSerializable<T>[0]))
            {
                TreeNode.SubNodes.Add(subNode.TreeNode);
            }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteObject(XML_NAMESPACE, XML_NODE_item, TreeNode.Item);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_subNodes, TreeNode.SubNodes.Select(subNode => new TreeNodeSerializable<T>(subNode)));
        }
    }
}
