namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;
    using System.Collections.Generic;
    using RALROVO.Core.Persistence.Serialization;

    /// <summary>
    /// A node of the exported configuration tree (domain, station, group or data point), which
    /// knows the node it belongs to.
    /// </summary>
    public abstract class TreeItem : IRalrovoSerializable
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_ATTRIBUTE_name = "name";
        public const string XML_LIST_items = "items";
        public const string XML_NODE_item = "item";

        private TreeItem m_Parent;

        /// <summary>
        /// The node this one belongs to; null for a domain.
        /// </summary>
        public TreeItem Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }

        /// <summary>
        /// True for a node that has no child items.
        /// </summary>
        public virtual bool IsLeaf
        {
            get { return false; }
        }

        public abstract string DefaultName { get; }

        public abstract Guid TypeId { get; }

        public abstract void ReadFrom(IReader reader);

        public abstract void WriteTo(IWriter writer);

        /// <summary>
        /// Reads the child items of this node and makes it their parent.
        /// </summary>
        protected IList<T> ReadItems<T>(IReader reader) where T : TreeItem
        {
            IList<T> items = reader.ReadListOfObjects<T>(XML_NAMESPACE, XML_LIST_items, XML_NODE_item, new List<T>());
            foreach (T item in items)
            {
                item.Parent = this;
            }
            return items;
        }

        /// <summary>
        /// Writes the child items of this node, read back by ReadItems.
        /// </summary>
        protected void WriteItems<T>(IWriter writer, IList<T> items) where T : TreeItem
        {
            writer.WriteListOfObjects<T>(XML_NAMESPACE, XML_LIST_items, XML_NODE_item, items);
        }
    }
}
