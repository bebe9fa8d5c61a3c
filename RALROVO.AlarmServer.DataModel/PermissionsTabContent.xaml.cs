/*
 * Edits which users and groups hold permissions on a tree node, in a tab page. The constructor
 * copies the node's assignments into PermissionAssignments, deep-cloning every permission item, so
 * the grid works on copies. The Add and Remove commands change only that copy. The Add command
 * opens a picker and appends owners that are not already present, each with a fresh clone of every
 * available permission. UpdateSource then replaces the node's assignment list with the copy, so
 * nothing reaches the node unless the owning dialog calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RALROVO.Core.Access.Control;
using System.Collections.ObjectModel;
using RALROVO.DataModel;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for PermissionsTabContent.xaml
	/// </summary>
	public partial class PermissionsTabContent : UserControl, IUpdateSource
	{
		private TreeDataModel m_TreeItem;

		private bool m_IsReadOnly;

		private IList<User> m_Users;
		private IList<Group> m_Groups;
		private IList<PermissionItem> m_AllAvailablePermissions;

		/// <summary>
		/// Working copy shown in the grid; it is filled once by InitializePermissionAssignments and
		/// is written to the node only in UpdateSource.
		/// </summary>
		private ObservableCollection<PermissionAssignment> m_PermissionAssignments = new ObservableCollection<PermissionAssignment>();

		public TreeDataModel TreeItem
		{
			get { return m_TreeItem; }
			private set { m_TreeItem = value; }
		}

		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			private set { m_IsReadOnly = value; }
		}

		public ObservableCollection<PermissionAssignment> PermissionAssignments
		{
			get { return m_PermissionAssignments; }
			private set { m_PermissionAssignments = value; }
		}

		public PermissionsTabContent(TreeDataModel treeItem, IList<User> users, IList<Group> groups, IList<PermissionItem> allAvailablePermissions, bool isReadOnly)
		{
			InitializeComponent();
			TreeItem = treeItem;
			IsReadOnly = isReadOnly;
			// Read-only, the permissions' check boxes cannot be changed.
			gbPermissions.IsEnabled = !isReadOnly;
			m_Users = users;
			m_Groups = groups;
			m_AllAvailablePermissions = allAvailablePermissions;
			// Runs after TreeItem is set, because it reads the node's current assignments from it.
			InitializePermissionAssignments();
			this.DataContext = this;
		}

		/// <summary>
		/// Each item is deep-cloned, so check-box edits in the grid leave the node's own permission
		/// objects untouched until UpdateSource. The PermissionOwner object itself is reused.
		/// </summary>
		private void InitializePermissionAssignments()
		{
			PermissionNode permissionNode = TreeItem as PermissionNode;

			// A node with a null assignment list simply yields an empty grid.
			if (permissionNode.PermissionAssignments != null)
			{
				foreach (PermissionAssignment permissionAssignment in permissionNode.PermissionAssignments)
				{
					RALROVO.Core.Access.Control.Permissions permissions = new RALROVO.Core.Access.Control.Permissions();

					foreach (PermissionItem permissionItem in permissionAssignment.Permissions)
					{
						permissions.Add(permissionItem.DeepClone());
					}

					PermissionAssignments.Add(new PermissionAssignment(permissionAssignment.PermissionOwner, permissions));
				}
			}
		}

		/// <summary>
		/// Builds the permission set given to a newly added owner: one deep clone of each entry in
		/// the list of all available permissions, in that list's order. An empty list yields an
		/// empty set.
		/// </summary>
		private RALROVO.Core.Access.Control.Permissions CreateEmptyPermissions()
		{
			RALROVO.Core.Access.Control.Permissions permissions = new RALROVO.Core.Access.Control.Permissions();
			
			foreach (PermissionItem allAvailablePermission in m_AllAvailablePermissions)
			{
				permissions.Add(allAvailablePermission.DeepClone());
			}

			return permissions;
		}

		private void AddCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Adding is blocked when there is no node to edit or the tab is read-only.
			if (TreeItem == null || IsReadOnly)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		private void AddCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			UserSelectionDialog authenticationEntityPickerDisplayDialog = new UserSelectionDialog(m_Users, m_Groups);
			// The picker is owned by the application's first window rather than by the window
			// hosting this tab.
			authenticationEntityPickerDisplayDialog.Owner = Application.Current.Windows[0];

			if (authenticationEntityPickerDisplayDialog.ShowDialog() == true)
			{
				// The toRemove list holds the owners already assigned; it is used only to filter
				// out duplicates and nothing is removed from it.
				List<PermissionOwner> toRemove = new List<PermissionOwner>();
				List<PermissionOwner> toAdd = new List<PermissionOwner>();

				foreach (PermissionAssignment assignment in PermissionAssignments)
				{
					toRemove.Add(assignment.PermissionOwner);
				}

				foreach (AuthenticationEntity authenticationEntity in authenticationEntityPickerDisplayDialog.SelectedAuthenticationEntities)
				{
					// A selected entity matches an existing owner only when both the name and the
					// kind agree. For example, with User "ops" already assigned, picking Group
					// "ops" still adds a new group owner. Matches are checked only against
					// pre-existing owners, not against entries already collected in toAdd.
					if (toRemove.Find(x =>
						((authenticationEntity is Group && x.Name == authenticationEntity.Name && x.Type == PermissionOwnerType.Group) ||
						(!(authenticationEntity is Group) && x.Name == authenticationEntity.Name && x.Type == PermissionOwnerType.User))) == null)
					{
						toAdd.Add(new PermissionOwner(
							(authenticationEntity is Group) ? PermissionOwnerType.Group : PermissionOwnerType.User,
							authenticationEntity.Name));
					}
				}

				foreach (PermissionOwner permissionOwner in toAdd)
				{
					// New owners are appended after the existing ones, each with its own fresh
					// permission set.
					PermissionAssignments.Add(new PermissionAssignment(permissionOwner, CreateEmptyPermissions()));
				}
			}
		}

		private void RemoveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Removal needs at least one selected grid row and an editable tab.
			if (dataGrid_PermissionOwners.SelectedItems.Count == 0 || IsReadOnly)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		private void RemoveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The selection is copied into a list first, because removing items from the bound
			// collection changes SelectedItems while it is being enumerated.
			foreach (PermissionAssignment selected in new List<PermissionAssignment>(dataGrid_PermissionOwners.SelectedItems.Cast<PermissionAssignment>()))
			{
				PermissionAssignments.Remove(selected);
			}
		}

		public void UpdateSource()
		{
			// Update permission assignments.
			PermissionNode permissionNode = TreeItem as PermissionNode;

			// The node's list is cleared and refilled with the same assignment objects that the
			// grid edited, not with further copies. This runs even when the tab is read-only, in
			// which case it writes back unchanged copies.
			permissionNode.PermissionAssignments.Clear();

			foreach (PermissionAssignment permissionAssignment in PermissionAssignments)
			{
				permissionNode.PermissionAssignments.Add(permissionAssignment);
			}
		}
	}
}
