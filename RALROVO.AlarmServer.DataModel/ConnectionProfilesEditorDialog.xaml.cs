using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Adds, renames, edits and removes the connection profiles that the download dialog offers. The
	/// changes act on the profiles at once; the download dialog keeps them when it is closed with OK.
	/// </summary>
	public partial class ConnectionProfilesEditorDialog : IconlessWindow
	{
		private readonly ConnectionProfilesManager m_ConnectionProfilesManager = DownloadDialog.ConnectionProfilesManager;

		public ConnectionProfilesEditorDialog()
		{
			InitializeComponent();
			DataContext = m_ConnectionProfilesManager;
			lbConnectionProfiles.SelectedItem = m_ConnectionProfilesManager.GetSelectedConnectionProfile(true);
		}

		/// <summary>
		/// The name is checked with ValidProfileNameValidator against the other profiles, so the
		/// binding is made again for each selected profile, with its current name.
		/// </summary>
		private void lbConnectionProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ConnectionProfile connectionProfile = lbConnectionProfiles.SelectedItem as ConnectionProfile;
			spSelectedConnectionProfile.IsEnabled = connectionProfile != null;
			if (connectionProfile == null)
			{
				BindingOperations.ClearBinding(tb_Name, TextBox.TextProperty);
				return;
			}
			Binding binding = new Binding("Name") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
			binding.ValidationRules.Add(new ValidProfileNameValidator(m_ConnectionProfilesManager, connectionProfile.Name));
			tb_Name.SetBinding(TextBox.TextProperty, binding);
		}

		/// <summary>
		/// A new profile gets the first free name "Profile N".
		/// </summary>
		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			int number = m_ConnectionProfilesManager.ConnectionProfiles.Count + 1;
			while (m_ConnectionProfilesManager.CheckIfNameExist("Profile " + number))
			{
				number++;
			}
			ConnectionProfile connectionProfile = new ConnectionProfile() { Name = "Profile " + number };
			m_ConnectionProfilesManager.AddConnectionProfile(connectionProfile);
			lbConnectionProfiles.SelectedItem = connectionProfile;
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			ConnectionProfile connectionProfile = lbConnectionProfiles.SelectedItem as ConnectionProfile;
			if (connectionProfile != null)
			{
				m_ConnectionProfilesManager.RemoveConnectionProfile(connectionProfile);
			}
		}

		/// <summary>
		/// The dialog stays open while the selected profile's name is not valid; the download dialog
		/// checks the addresses it uses.
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if (Validation.GetHasError(tb_Name))
			{
				RALROVO.Controls.Wpf.MessageBox.Show(this, RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.ValidationErrors_Message, RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.ValidationErrors_WindowTitle, RALROVO.Controls.Wpf.MessageBoxButton.OK);
				return;
			}
			DialogResult = true;
		}
	}
}
