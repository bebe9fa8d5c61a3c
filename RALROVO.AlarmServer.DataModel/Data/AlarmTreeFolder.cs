/*
 * Folder node of a permission-controlled alarm tree that converts between a stored
 * TreeNode<AlarmPointTreeItem> hierarchy and live child nodes, and supports copying and pasting of
 * subtrees. The tree-node constructor builds child folders and items recursively. Leaves whose
 * alarm point id is missing from the configuration's AlarmPoints are skipped. GetTreeNode goes the
 * other way: it rebuilds a tree node that carries this folder's permission assignments and its
 * children's tree nodes. Copy wraps that result in an AlarmTreeNodeSerializable, and CanPaste and
 * Paste accept only that type and apply the same alarm-point filter. A folder without a
 * configuration builds no children and accepts no paste.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using System.Windows;

    using RALROVO.AlarmServer.DataModel.Core;
    using RALROVO.AlarmServer.DataModel.Resources;
    using RALROVO.AlarmServer.Shared.Data;
    using RALROVO.Core.Access.Control;
    using RALROVO.Core.Access.Tree;
    using RALROVO.Core.Collections.Tree;
    using RALROVO.DataModel;
    using RALROVO.DataModel.Collections;
    using RALROVO.DataModel.UndoRedo;
    using RALROVO.Core.Persistence.Serialization;

    [Undoable]
    public class AlarmTreeFolder : PermissionNode, ICopyPaste {

        /// <summary>
        /// Used to look up alarm points when children are built or pasted. A null value turns off
        /// child building and pasting.
        /// </summary>
        private AlarmServerConfiguration m_AlarmServerConfiguration;
        public AlarmServerConfiguration AlarmServerConfiguration {
            get { return m_AlarmServerConfiguration; }
            private set { m_AlarmServerConfiguration = value; }
        }
        /// <summary>
        /// Creates an empty folder. Setting NodeType to Folder is what makes the IsFolder and
        /// IsLeaf checks elsewhere treat this node as a folder.
        /// </summary>
        public AlarmTreeFolder(string name, AlarmServerConfiguration alarmServerConfiguration)
            : base(name) {
            this.NodeType = TreeNodeType.Folder;
            m_AlarmServerConfiguration = alarmServerConfiguration;
        }

        public AlarmTreeFolder(TreeNode<AlarmPointTreeItem> treeNode, AlarmServerConfiguration alarmServerConfiguration)
            : base(treeNode.Item) {
            this.NodeType = TreeNodeType.Folder;
            m_AlarmServerConfiguration = alarmServerConfiguration;

            // If there is no AlarmServerConfiguration, don't add any children.
            if (m_AlarmServerConfiguration == null) {
                // Returning here leaves the folder with no children, even if the tree node has sub
                // nodes.
                return;
            }

            // This sets trees already created
            if (treeNode != null) {
                // Example: sub nodes [folder A, leaf "x" present in AlarmPoints, leaf "y" absent]
                // give a recursively built AlarmTreeFolder A and one AlarmTreeItem for "x"; "y" is
                // dropped. The check matters because the AlarmTreeItem constructor throws
                // ApplicationException for an unknown id.
                foreach (TreeNode<AlarmPointTreeItem> childTreeNode in treeNode.SubNodes) {
                    if (childTreeNode.Item.IsFolder == true) {
                        this.AddChild(new AlarmTreeFolder(childTreeNode, m_AlarmServerConfiguration));
                    }

                    // Exclude leaf items that are not in the AlarmPointsDictionary.
                    else if (m_AlarmServerConfiguration.AlarmPoints.ContainsKey(childTreeNode.Item.AlarmPoint.CurrentRecord.Id) == true) {
                        this.AddChild(new AlarmTreeItem(childTreeNode, m_AlarmServerConfiguration));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh AlarmPointTreeItem from the folder's Name only, copies every permission
        /// assignment onto it, and then appends each child's own tree node. Leaves are cast to
        /// AlarmTreeItem and other children to AlarmTreeFolder, so children are expected to be only
        /// of those two types.
        /// </summary>
        public TreeNode<AlarmPointTreeItem> GetTreeNode() {
            AlarmPointTreeItem alarmPointTreeItem = new AlarmPointTreeItem(this.Name);
            foreach (PermissionAssignment permissionAssignment in this.PermissionAssignments) {
                alarmPointTreeItem.AddPermissions(permissionAssignment);
            }
            TreeNode<AlarmPointTreeItem> treeNode = new TreeNode<AlarmPointTreeItem>(alarmPointTreeItem);
            foreach (PermissionNode childNode in this.ChildNodes) {
                if (childNode.IsLeaf) {
                    treeNode.SubNodes.Add((childNode as AlarmTreeItem).GetTreeNode());
                } else {
                    treeNode.SubNodes.Add((childNode as AlarmTreeFolder).GetTreeNode());
                }
            }
            return treeNode;
        }

        #region ICopyPaste Members

        public bool CanCopy() {
            return true;
        }

        /// <summary>
        /// A folder payload is accepted whatever it contains, because its unknown leaves are
        /// filtered later by the constructor. A leaf payload is accepted only if its alarm point id
        /// is in AlarmPoints. Any other payload type is rejected.
        /// </summary>
        public bool CanPaste(IRalrovoSerializable o) {
            if (m_AlarmServerConfiguration == null) {
                return false;
            }
            if (o is AlarmTreeNodeSerializable) {
                // Exclude leaf items that are not in the AlarmPointsDictionary.
                if ((o as AlarmTreeNodeSerializable).TreeNode.Item.IsFolder == false) {
                    string alarmPointId = (o as AlarmTreeNodeSerializable).TreeNode.Item.AlarmPoint.CurrentRecord.Id;
                    if (m_AlarmServerConfiguration.AlarmPoints.ContainsKey(alarmPointId) == false) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public IRalrovoSerializable Copy() {
            return new AlarmTreeNodeSerializable(this.GetTreeNode());
        }

        public void Paste(IRalrovoSerializable o) {
            if (m_AlarmServerConfiguration == null) {
                return;
            }
            if (o is AlarmTreeNodeSerializable) {
                AlarmTreeNodeSerializable alarmTreeNodeSerializable = o as AlarmTreeNodeSerializable;
                if (alarmTreeNodeSerializable.TreeNode.Item.IsFolder) {
                    AlarmTreeFolder alarmTreeFolder = new AlarmTreeFolder(alarmTreeNodeSerializable.TreeNode, m_AlarmServerConfiguration);
                    // The pasted name is compared with each sibling in turn, using its current
                    // value. A name that has already been prefixed can therefore be prefixed again
                    // by the CopyOf resource string if a later sibling matches it.
                    foreach (NodeDataModel successor in this.Successors) {
                        var td = successor as TreeDataModel;
                        if (td != null) {
                            if (td.Name == alarmTreeFolder.Name) {
                                alarmTreeFolder.Name = Resources.AlarmServerEditor.CopyOf + alarmTreeFolder.Name;
                            }
                        }
                    }                
                    this.AddChild(alarmTreeFolder);
                } else {
                    // Only add leaf items that are in the AlarmPointsDictionary.
                    if (m_AlarmServerConfiguration.AlarmPoints.ContainsKey(alarmTreeNodeSerializable.TreeNode.Item.AlarmPoint.CurrentRecord.Id) == true) {
                        this.AddChild(new AlarmTreeItem(alarmTreeNodeSerializable.TreeNode, m_AlarmServerConfiguration));
                    }
                }
            }
        }
        #endregion ICopyPaste Members

        /// <summary>
        /// Returns only the folder path and discards the tree id. For example, folder "Pumps" under
        /// folder "Plant" gives "/Plant/Pumps".
        /// </summary>
        public override string ToString() {

            string treeId;
            string path;

            this.GetTreeIdAndPath(out treeId, out path);

            return path;
        }
    }
}
