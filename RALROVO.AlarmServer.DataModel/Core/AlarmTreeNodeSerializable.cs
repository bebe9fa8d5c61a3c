/*
 * Fixes the generic TreeNodeSerializable to AlarmPointTreeItem and tags the closed type with its
 * own SerializationGuid attribute. It adds no members: one constructor makes an empty node, and
 * the other passes an existing TreeNode to the base.
 */
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Collections.Tree;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.DataModel.Core
{
    [SerializationGuid("202BA05E-AE6A-4be3-8A89-DB078DEE4CDE")]
    public class AlarmTreeNodeSerializable : TreeNodeSerializable<AlarmPointTreeItem>
    {
        #region constructors

        public AlarmTreeNodeSerializable()
            : base()
        {
        }

        public AlarmTreeNodeSerializable(TreeNode<AlarmPointTreeItem> treeNode)            
            : base (treeNode)
        {
        }
        #endregion constructors
    }
}
