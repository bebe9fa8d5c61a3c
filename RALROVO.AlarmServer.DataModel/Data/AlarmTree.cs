/*
 * Represents one alarm tree in the editor: a tree node with an id, a name and a rights flag,
 * filled from a serialized permission tree and turned back into one by GetAlarmTree. Its children
 * are folders and items built against the owning configuration, and items are kept only for points
 * that configuration already holds. Through ICopyPaste the whole tree can be copied, and pasted
 * folders are accepted and renamed when their name clashes.
 */
using RALROVO.Core.Access.Server;
using RALROVO.Core.Collections.Tree;
using RALROVO.Core.Access.Tree;

using RALROVO.AlarmServer.Shared.Data;
using RALROVO.DataModel;
using RALROVO.DataModel.UndoRedo;

using RALROVO.AlarmServer.DataModel.Core;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.AlarmServer.DataModel.Resources;

namespace RALROVO.AlarmServer.DataModel.Data
{
    [UndoableAttribute]
    public class AlarmTree : TreeDataModel, ICopyPaste
    {
        #region Fields

        private string m_Id = string.Empty;

        private AlarmServerConfiguration m_AlarmServerConfiguration;
        private bool m_DefinesRights;
        #endregion Fields

        #region Public properties

        public AlarmServerConfiguration AlarmServerConfiguration
        {
            get { return m_AlarmServerConfiguration; }
            private set { m_AlarmServerConfiguration = value; }
        }

        public string Id
        {
            get { return m_Id; }
            set
            {
                // The previous value is passed along with the change notification.
                object oldValue = m_Id;
                m_Id = value;
                RaisePropertyChanged("Id", oldValue);
            }
        }

        public bool DefinesRights
        {
            get { return m_DefinesRights; }
            set
            {
                object oldValue = m_DefinesRights;
                m_DefinesRights = value;
                RaisePropertyChanged("DefinesRights", oldValue);
            }
        }
        #endregion Public properties

        #region Constructors

        public AlarmTree(string id, string name, bool definesRights, AlarmServerConfiguration alarmServerConfiguration)
        {
            NodeType = TreeNodeType.Tree;
            Id = id;
            Name = name;
            DefinesRights = definesRights;
            AlarmServerConfiguration = alarmServerConfiguration;
        }

        /// <summary>
        /// Fill runs after the configuration is set because it reads that configuration.
        /// </summary>
        public AlarmTree(PermissionItemTree<RALROVO.AlarmServer.Shared.Data.AlarmPointTreeItem> permissionItemTree, AlarmServerConfiguration alarmServerConfiguration)
        {
            NodeType = TreeNodeType.Tree;
            Name = permissionItemTree.Name;
            Id = permissionItemTree.Id;
            DefinesRights = permissionItemTree.DefinesRights;
            AlarmServerConfiguration = alarmServerConfiguration;
            Fill(permissionItemTree);
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Only folder and item children are exported, each converted by its own GetTreeNode, in
        /// child order.
        /// </summary>
        public AlarmTreeSerializable GetAlarmTree()
        {
            AlarmTreeSerializable alarmTree = new AlarmTreeSerializable();

            alarmTree.Name = Name;
            alarmTree.Id = Id;
            alarmTree.DefinesRights = DefinesRights;

            foreach (TreeDataModel td in ChildNodes)
            {
                if (td is AlarmTreeFolder)
                {
                    alarmTree.RootNodes.Add((td as AlarmTreeFolder).GetTreeNode());
                }
                if (td is AlarmTreeItem)
                {
                    alarmTree.RootNodes.Add((td as AlarmTreeItem).GetTreeNode());
                }
            }

            return alarmTree;
        }

        /// <summary>
        /// Does nothing without a configuration. Folders are always added; an item is added only
        /// when its point's current record id is a key in AlarmPoints, so points must be loaded
        /// before trees.
        /// </summary>
        private void Fill(PermissionItemTree<RALROVO.AlarmServer.Shared.Data.AlarmPointTreeItem> permissionItemTree)
        {
            if (m_AlarmServerConfiguration == null) return;

            foreach (TreeNode<AlarmPointTreeItem> treeNode in permissionItemTree.RootNodes)
            {
                if (treeNode.Item.IsFolder)
                {
                    AddChild(new AlarmTreeFolder(treeNode, m_AlarmServerConfiguration));
                    continue;
                }
                
                if (m_AlarmServerConfiguration.AlarmPoints.ContainsKey(treeNode.Item.AlarmPoint.CurrentRecord.Id))
                {
                    AddChild(new AlarmTreeItem(treeNode, m_AlarmServerConfiguration));
                }
            }
        }
        #endregion Public methods

        #region ICopyPaste methods

        public bool CanCopy()
        {
            return true;
        }

        /// <summary>
        /// Accepts only folder nodes, and only when the tree belongs to a configuration.
        /// </summary>
        public bool CanPaste(IRalrovoSerializable o)
        {
            if ( m_AlarmServerConfiguration == null) return false;

            if ((o is AlarmTreeNodeSerializable) &&
                (o as AlarmTreeNodeSerializable).TreeNode.Item.IsFolder)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the whole tree in serialized form.
        /// </summary>
        public IRalrovoSerializable Copy()
        {
            return GetAlarmTree();
        }

        /// <summary>
        /// Wraps the pasted folder node in a new folder bound to this configuration and adds it as
        /// a child.
        /// </summary>
        public void Paste(IRalrovoSerializable o)
        {
            if (m_AlarmServerConfiguration == null) return;

            if ((o is AlarmTreeNodeSerializable) &&
                (o as AlarmTreeNodeSerializable).TreeNode.Item.IsFolder)
            {
                AlarmTreeFolder alarmTreeFolder = new AlarmTreeFolder((o as AlarmTreeNodeSerializable).TreeNode, m_AlarmServerConfiguration);

                // Each node in Successors whose name equals the folder's adds the CopyOf prefix.
                // The check uses the already renamed name, so meeting a node named N and then one
                // named CopyOf plus N prefixes the folder twice.
                foreach (NodeDataModel nodeDataModel in Successors)
                {
                    TreeDataModel treeDataModel = nodeDataModel as TreeDataModel;
                    if (treeDataModel != null)
                    {
                        if (treeDataModel.Name == alarmTreeFolder.Name)
                        {
                            alarmTreeFolder.Name = Resources.AlarmServerEditor.CopyOf + alarmTreeFolder.Name;
                        }
                    }
                }

                AddChild(alarmTreeFolder);
            }
        }
        #endregion ICopyPaste methods

        #region Overrides

        public override string ToString()
        {
            return Name;
        }
        #endregion Overrides
    }
}
