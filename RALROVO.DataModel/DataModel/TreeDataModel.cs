using System.Collections.Generic;
using System.Collections.Specialized;

namespace RALROVO.DataModel
{
    /// <summary>
    /// A named node of a tree of data models. Its children are its Successors; adding and removing
    /// them are undoable changes of this node when its class is marked [Undoable]. A node without
    /// a context of its own works in its parent's.
    /// </summary>
    public abstract class TreeDataModel : NodeDataModel
    {
        private readonly DataModelCollection<TreeDataModel> m_ChildNodes;
        private string m_Name;
        private TreeNodeType m_NodeType;
        private TreeDataModel m_ParentNode;

        /// <summary>
        /// Constructor
        /// </summary>
        protected TreeDataModel()
        {
            m_ChildNodes = new DataModelCollection<TreeDataModel>(this);
            m_ChildNodes.CollectionChanged += ChildNodes_CollectionChanged;
        }

        /// <summary>
        /// Name of the node; renaming is an undoable change.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                object oldValue = m_Name;
                m_Name = value;
                RaisePropertyChanged("Name", oldValue);
            }
        }

        /// <summary>
        /// Kind of the node, set by the derived class.
        /// </summary>
        public TreeNodeType NodeType
        {
            get { return m_NodeType; }
            protected set
            {
                m_NodeType = value;
                RaisePropertyChanged("NodeType");
            }
        }

        /// <summary>
        /// Whether the node is a root of the tree.
        /// </summary>
        public bool IsRoot
        {
            get { return NodeType == TreeNodeType.Root; }
        }

        /// <summary>
        /// Whether the node is a folder.
        /// </summary>
        public bool IsFolder
        {
            get { return NodeType == TreeNodeType.Folder; }
        }

        /// <summary>
        /// Whether the node is a leaf.
        /// </summary>
        public bool IsLeaf
        {
            get { return NodeType == TreeNodeType.Leaf; }
        }

        /// <summary>
        /// Whether the node is a tree (the top node of one tree).
        /// </summary>
        public bool IsTree
        {
            get { return NodeType == TreeNodeType.Tree; }
        }

        /// <summary>
        /// The node this one is a child of; null for a root or a detached node.
        /// </summary>
        public TreeDataModel ParentNode
        {
            get { return m_ParentNode; }
            private set
            {
                m_ParentNode = value;
                RaisePropertyChanged("ParentNode");
            }
        }

        /// <summary>
        /// The children, in order; the collection notifies its changes.
        /// </summary>
        public IEnumerable<TreeDataModel> ChildNodes
        {
            get { return m_ChildNodes; }
        }

        /// <summary>
        /// The children, in order.
        /// </summary>
        public override IEnumerable<NodeDataModel> Successors
        {
            get { return m_ChildNodes; }
        }

        /// <summary>
        /// Number of children.
        /// </summary>
        public override int SuccessorsCount
        {
            get { return m_ChildNodes.Count; }
        }

        /// <summary>
        /// The context set on this node, else its parent's.
        /// </summary>
        public override IDataModelContext Context
        {
            get { return base.Context ?? ((m_ParentNode != null) ? m_ParentNode.Context : null); }
            set { base.Context = value; }
        }

        /// <summary>
        /// Appends a child; it becomes this node's child.
        /// </summary>
        public void AddChild(TreeDataModel child)
        {
            m_ChildNodes.Add(child);
        }

        /// <summary>
        /// Removes a child; it is detached from this node.
        /// </summary>
        public void RemoveChild(TreeDataModel child)
        {
            m_ChildNodes.Remove(child);
        }

        /// <summary>
        /// Removes the children one by one, from the last, so each removal can be undone.
        /// </summary>
        public override void ClearSuccessors()
        {
            for (int i = m_ChildNodes.Count - 1; i >= 0; i--)
            {
                m_ChildNodes.RemoveAt(i);
            }
        }

        /// <summary>
        /// Whether changes of this node are recorded now: it works in a context whose undo manager
        /// can change (it cannot during undo or redo).
        /// </summary>
        public bool CheckIsUndoRedoPossible()
        {
            IDataModelContext context = Context;
            return context != null && context.CanChangeUndoManager;
        }

        /// <summary>
        /// Keeps the parent links in step with the children, also when undo or redo changes them.
        /// </summary>
        private void ChildNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TreeDataModel child in e.OldItems)
                {
                    if (child.ParentNode == this)
                    {
                        child.ParentNode = null;
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (TreeDataModel child in e.NewItems)
                {
                    child.ParentNode = this;
                }
            }
            RaisePropertyChanged("SuccessorsCount");
        }
    }
}
