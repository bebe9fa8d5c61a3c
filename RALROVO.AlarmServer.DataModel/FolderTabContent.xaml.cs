/*
 * Shows a folder's name in a tab page bound to the control itself. Edits reach the folder only
 * when the owning dialog calls UpdateSource.
 */
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for FolderTabContent.xaml
	/// </summary>
	public partial class FolderTabContent : UserControl, IUpdateSource
	{
		private AlarmTreeFolder m_TreeFolder;
		public AlarmTreeFolder TreeFolder
		{
			get { return m_TreeFolder; }
			private set { m_TreeFolder = value; }
		}

		private bool m_IsReadOnly;
		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			private set { m_IsReadOnly = value; }
		}

		public FolderTabContent(AlarmTreeFolder treeFolder, bool isreadOnly)
        {
			InitializeComponent();
			TreeFolder = treeFolder;
			IsReadOnly = isreadOnly;
			this.DataContext = this;
        }

		public void UpdateSource()
		{
			// This push does not consult IsReadOnly; whatever the name text box holds is written
			// to the folder.
			tb_Name.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		}
	}
}
