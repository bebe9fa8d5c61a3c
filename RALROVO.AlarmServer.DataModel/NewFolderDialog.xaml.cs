/*
 * A window that exposes a folder name as a plain property bound through DataContext, and closes
 * with DialogResult true when OK is pressed.
 */
using RALROVO.Controls.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for NewFolderDialog.xaml
	/// </summary>
	public partial class NewFolderDialog : IconlessWindow
	{
		
		/// <summary>
		/// A plain field with no change notification, so setting FolderName from code after the
		/// window loads does not refresh a bound control.
		/// </summary>
		private string m_FolderName;

		public string FolderName
		{
		    get { return m_FolderName; }
		    set { m_FolderName = value; }
		}
		
		public NewFolderDialog()
		{
			InitializeComponent();

			DataContext = this;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}
	}
}
