/*
 * Builds a properties dialog for an alarm tree node, choosing its tabs by the node's runtime type.
 * Alarm items and folders get a General tab and a Permissions tab. A whole tree gets only a
 * General tab. Each tab control receives the same read-only flag and edits its own state. Clicking
 * OK calls UpdateSource on every tab that implements IUpdateSource, so changes reach the node only
 * on OK, and closing any other way discards them.
 */
using System.Collections.Generic;
using System.Windows;
using RALROVO.DataModel;
using RALROVO.Controls.Wpf;
using RALROVO.Core.Access.Control;
using RALROVO.AlarmServer.DataModel.Data;
using TreeItemPropertiesDialogResources = RALROVO.AlarmServer.DataModel.Resources.TreeItemPropertiesDialog;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for TreeItemPropertiesDialog.xaml
	/// </summary>
	public partial class TreeItemPropertiesDialog : IconlessWindow
	{
		private TreeDataModel m_TreeItem;
		public TreeDataModel TreeItem
		{
			get { return m_TreeItem; }
			private set { m_TreeItem = value; }
		}

		private bool m_IsReadOnly;
		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			private set { m_IsReadOnly = value; }
		}

		private IList<User> m_Users;
		private IList<Group> m_Groups;
		private IList<PermissionItem> m_AllAvailablePermissions;

		/// <summary>
		/// Convenience overload that opens the dialog editable.
		/// </summary>
		public TreeItemPropertiesDialog(TreeDataModel treeItem, IList<User> users, IList<Group> groups, IList<PermissionItem> allAvailablePermissions)
			: this(treeItem, users, groups, allAvailablePermissions, false)
        {

        }

		public TreeItemPropertiesDialog(TreeDataModel treeItem, IList<User> users, IList<Group> groups, IList<PermissionItem> allAvailablePermissions, bool isReadOnly)
        {
			InitializeComponent();
			m_TreeItem = treeItem;
			m_IsReadOnly = isReadOnly;
			m_Users = users;
			m_Groups = groups;
			m_AllAvailablePermissions = allAvailablePermissions;
			// Tabs are built after all fields are set, because the tab controls receive the users,
			// groups, permissions and read-only flag from them.
			InitializeTabs();
        }

		/// <summary>
		/// The three type checks are separate ifs rather than else-ifs. A node matching more than
		/// one check would receive every matching set of tabs, and the last match would set the
		/// title. A node matching none gets no tabs and keeps the default title.
		/// </summary>
		private void InitializeTabs()
		{
			if (TreeItem is AlarmTreeItem)
			{
				// The title is the localized caption, then " | ", then the node's name.
				this.Title = TreeItemPropertiesDialogResources.TreeItemProperties + " | " + TreeItem.Name;

				// "General"
				System.Windows.Controls.TabItem item1 = new System.Windows.Controls.TabItem();
				item1.Header = TreeItemPropertiesDialogResources.General;
				item1.Content = new AlarmPointGeneralTabContent((TreeItem as AlarmTreeItem).AlarmPoint, IsReadOnly);
				this.tabControl.Items.Add(item1);

				// "Permissions"
				System.Windows.Controls.TabItem item2 = new System.Windows.Controls.TabItem();
				item2.Header = TreeItemPropertiesDialogResources.Permissions;
				// Alarm items and folders pass the node itself to the permissions tab, which reads
				// it as a PermissionNode.
				item2.Content = new PermissionsTabContent(TreeItem, m_Users, m_Groups, m_AllAvailablePermissions, IsReadOnly);
				this.tabControl.Items.Add(item2);
			}
			if (TreeItem is AlarmTreeFolder)
			{
				this.Title = TreeItemPropertiesDialogResources.FolderProperties + " | " + TreeItem.Name;

				// "General"
				System.Windows.Controls.TabItem item1 = new System.Windows.Controls.TabItem();
				item1.Header = TreeItemPropertiesDialogResources.General;
				item1.Content = new FolderTabContent((AlarmTreeFolder)TreeItem, IsReadOnly);
				this.tabControl.Items.Add(item1);

				// "Permissions"
				System.Windows.Controls.TabItem item2 = new System.Windows.Controls.TabItem();
				item2.Header = TreeItemPropertiesDialogResources.Permissions;
				item2.Content = new PermissionsTabContent(TreeItem, m_Users, m_Groups, m_AllAvailablePermissions, IsReadOnly);
				this.tabControl.Items.Add(item2);
			}
			if (TreeItem is AlarmTree)
			{
				this.Title = TreeItemPropertiesDialogResources.TreeProperties + " | " + TreeItem.Name;

				// "General"
				System.Windows.Controls.TabItem item1 = new System.Windows.Controls.TabItem();
				item1.Header = TreeItemPropertiesDialogResources.General;
				item1.Content = new TreeTabContent((AlarmTree)TreeItem, IsReadOnly);
				this.tabControl.Items.Add(item1);
			}
		}

		/// <summary>
		/// Tabs are committed in tab order, and each tab decides for itself whether read-only mode
		/// suppresses its write.
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (System.Windows.Controls.TabItem tabItem in tabControl.Items)
			{
				if (tabItem.Content is IUpdateSource)
				{
					(tabItem.Content as IUpdateSource).UpdateSource();
				}
			}

			// DialogResult is set only on this path, so any other way of closing reports no
			// result.
			this.DialogResult = true;
			this.Close();
		}
	}
}
