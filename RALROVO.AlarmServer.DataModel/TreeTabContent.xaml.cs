/*
 * Shows an alarm tree's name and id in a tab page bound to the control itself. Edits reach the
 * tree only when the owning dialog calls UpdateSource.
 */
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for TreeTabContent.xaml
	/// </summary>
	public partial class TreeTabContent : UserControl, IUpdateSource
	{
		private AlarmTree m_Tree;
		public AlarmTree Tree
		{
			get { return m_Tree; }
			private set { m_Tree = value; }
		}

		private bool m_IsReadOnly;
		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			private set { m_IsReadOnly = value; }
		}

		public TreeTabContent(AlarmTree tree, bool isreadOnly)
        {
			InitializeComponent();
			Tree = tree;
			IsReadOnly = isreadOnly;
			this.DataContext = this;
        }

		/// <summary>
		/// Both text boxes are pushed whatever IsReadOnly is set to.
		/// </summary>
		public void UpdateSource()
		{
			tb_Name.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			tb_Id.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		}
	}
}
