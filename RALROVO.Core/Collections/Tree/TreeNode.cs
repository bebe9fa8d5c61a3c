using System.Collections.Generic;

namespace RALROVO.Core.Collections.Tree
{
    /// <summary>
    /// A node of a tree: an item and the nodes under it.
    /// </summary>
    public class TreeNode<T>
    {
        private readonly List<TreeNode<T>> m_SubNodes = new List<TreeNode<T>>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">the item this node holds</param>
        public TreeNode(T item)
        {
            Item = item;
        }

        /// <summary>
        /// The item this node holds.
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// The nodes directly under this one, in order.
        /// </summary>
        public IList<TreeNode<T>> SubNodes
        {
            get { return m_SubNodes; }
        }
    }
}
