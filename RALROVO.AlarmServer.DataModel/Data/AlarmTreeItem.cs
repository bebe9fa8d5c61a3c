/*
 * Leaf node of the alarm tree bound to one AlarmPoint. On construction it adds itself to the
 * point's Owners, and renaming the node renames the point. It serializes to a single tree node
 * carrying the point data and permission assignments. It can be copied but accepts no paste, so
 * only folders receive pasted content.
 */
namespace RALROVO.AlarmServer.DataModel.Data {
    using RALROVO.AlarmServer.DataModel.Core;
    using RALROVO.AlarmServer.Shared.Data;
    using RALROVO.Core.Access.Control;
    using RALROVO.Core.Access.Tree;
    using RALROVO.Core.Collections.Tree;
    using RALROVO.DataModel;
    using RALROVO.DataModel.UndoRedo;
    using RALROVO.Core.Persistence.Serialization;

    [Undoable]
    public class AlarmTreeItem : PermissionNode, ICopyPaste {

        private AlarmPoint m_AlarmPoint;
        public AlarmPoint AlarmPoint {
            get { return m_AlarmPoint; }
            // The previous value is passed to RaisePropertyChanged so the change can be observed
            // with its old value.
            private set {
                AlarmPoint oldAlarmPoint = m_AlarmPoint;
                m_AlarmPoint = value;
                this.RaisePropertyChanged("AlarmPoint", oldAlarmPoint);
            }
        }

        public AlarmTreeItem(AlarmPoint alarmPoint)
            : base(alarmPoint.Name) {
            this.NodeType = TreeNodeType.Leaf;
            this.AlarmPoint = alarmPoint;
            this.AlarmPoint.Owners.Add(this);
        }

        /// <summary>
        /// The stored point in the tree node is used only for its id. The item binds to the
        /// configuration's own AlarmPoint instance and takes that point's Name. With a null
        /// configuration, AlarmPoint stays null. An unknown id throws, which is why AlarmTreeFolder
        /// checks ContainsKey before calling this.
        /// </summary>
        public AlarmTreeItem(TreeNode<AlarmPointTreeItem> treeNode, AlarmServerConfiguration alarmServerConfiguration)
            : base(treeNode.Item) {
            this.NodeType = TreeNodeType.Leaf;
            if (alarmServerConfiguration == null) {
                return;
            }
            if (alarmServerConfiguration.AlarmPoints.ContainsKey(treeNode.Item.AlarmPoint.CurrentRecord.Id) == true) {
                this.AlarmPoint = alarmServerConfiguration.AlarmPoints.GetValue(treeNode.Item.AlarmPoint.CurrentRecord.Id);
                this.AlarmPoint.Owners.Add(this);
                this.Name = this.AlarmPoint.Name;
            } else {
                throw new System.ApplicationException("Alarm point not in AlarmPointsDictionary: " + treeNode.Item.AlarmPoint.CurrentRecord.Id);
            }
        }

        /// <summary>
        /// Keeps AlarmPoint.Name equal to the node name. The null check covers an item built
        /// without a configuration.
        /// </summary>
        protected override void OnPropertyChanged(string name) {
            if (name == "Name") {
                if (this.AlarmPoint != null) {
                    this.AlarmPoint.Name = this.Name;
                }
            }
            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Produces a node without sub nodes whose item is built from AlarmPoint.GetAlarmPoint(),
        /// so AlarmPoint must be set.
        /// </summary>
        public TreeNode<AlarmPointTreeItem> GetTreeNode() {
            AlarmPointTreeItem alarmPointTreeItem = new AlarmPointTreeItem(this.AlarmPoint.GetAlarmPoint());
            foreach (PermissionAssignment permissionAssignment in this.PermissionAssignments) {
                alarmPointTreeItem.AddPermissions(permissionAssignment);
            }
            return new TreeNode<AlarmPointTreeItem>(alarmPointTreeItem);
        }

        #region ICopyPaste Members

        public bool CanCopy() {
            return true;
        }

        public bool CanPaste(IRalrovoSerializable o) {
            return false;
        }

        public IRalrovoSerializable Copy() {
            return new AlarmTreeNodeSerializable(this.GetTreeNode());
        }

        public void Paste(IRalrovoSerializable o) {
        }
        #endregion ICopyPaste Members

        /// <summary>
        /// Adds a trailing slash to the path of the enclosing folders. For example, a leaf under
        /// "/A/B" gives "/A/B/"; the leaf's own name is not part of it.
        /// </summary>
        public override string ToString() {

            string treeId;
            string path;

            this.GetTreeIdAndPath(out treeId, out path);

            return path + "/";
        }
    }
}
