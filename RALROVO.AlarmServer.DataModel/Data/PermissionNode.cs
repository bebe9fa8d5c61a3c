/*
 * Models a tree node for a permission path and its permission assignments. A node is built either
 * from a bare name or from a PermissionTreeItem, whose Path becomes Name and whose assignments are
 * copied into this node's own collection.
 */
using RALROVO.Core.Access;
using RALROVO.Core.Access.Control;
using RALROVO.Core.Access.Tree;
using RALROVO.DataModel;
using System.Collections.ObjectModel;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class PermissionNode : TreeDataModel
    {
        #region Constructors

        public PermissionNode(string name)
        {
            Name = name;
        }

        public PermissionNode(PermissionTreeItem permissionTreeItem)
        {
            Name = permissionTreeItem.Path;

            // A null assignment list leaves the collection empty instead of throwing.
            if (permissionTreeItem.PermissionAssignments != null)
            {
                foreach (PermissionAssignment pr in permissionTreeItem.PermissionAssignments)
                {
                    // Adding to the existing collection keeps the instance made by the field
                    // initializer, so the private setter and its change notification are not
                    // involved.
                    PermissionAssignments.Add(pr);
                }
            }
        }

        #endregion //Constructors

        #region Properties

        private ObservableCollection<PermissionAssignment> m_PermissionAssignments = new ObservableCollection<PermissionAssignment>();

        public ObservableCollection<PermissionAssignment> PermissionAssignments
        {
            get { return m_PermissionAssignments; }
            private set
            {
                ObservableCollection<PermissionAssignment> oldv = m_PermissionAssignments;
                m_PermissionAssignments = value;
                RaisePropertyChanged("PermissionAssignments", oldv);
            }
        }
        #endregion //Properties

    }
}
