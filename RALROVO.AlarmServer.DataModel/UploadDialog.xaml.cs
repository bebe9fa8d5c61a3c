/*
 * Collects an alarm server address, user name and password for an upload, either typed in or
 * filled from a connection profile. The three values are dependency properties on the window,
 * which is its own DataContext. Choosing a profile in the combo box copies its identity into them.
 * Loading a profile file goes through a manager shared by every instance and then selects the
 * first profile when nothing is selected. OK closes the dialog with a true result only if the
 * identity panel reports no validation errors.
 */
using System.Windows;
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.Resources;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for UploadDialog.xaml
	/// </summary>
	public partial class UploadDialog : IconlessWindow
	{
		/// <summary>
		/// Static, so every UploadDialog instance shares one manager and sees profiles loaded by
		/// any of them; the static constructor creates it once per process.
		/// </summary>
		private static ConnectionProfilesManager m_ConnectionProfilesManager;

		/// <summary>
		/// The three properties use default metadata, so each starts as null and has no change
		/// callback.
		/// </summary>
		public static readonly DependencyProperty AlarmServer_AddressProperty = DependencyProperty.Register(
			"AlarmServer_Address",
			typeof(string),
			typeof(UploadDialog),
			new PropertyMetadata());

		public string AlarmServer_Address
		{
			get { return (string)GetValue(AlarmServer_AddressProperty); }
			set { SetValue(AlarmServer_AddressProperty, value); }
		}

		public static readonly DependencyProperty AlarmServer_UserNameProperty = DependencyProperty.Register(
			"AlarmServer_UserName",
			typeof(string),
			typeof(UploadDialog),
			new PropertyMetadata());

		public string AlarmServer_UserName
		{
			get { return (string)GetValue(AlarmServer_UserNameProperty); }
			set { SetValue(AlarmServer_UserNameProperty, value); }
		}

		public static readonly DependencyProperty AlarmServer_PasswordProperty = DependencyProperty.Register(
			"AlarmServer_Password",
			typeof(string),
			typeof(UploadDialog),
			new PropertyMetadata());

		public string AlarmServer_Password
		{
			get { return (string)GetValue(AlarmServer_PasswordProperty); }
			set { SetValue(AlarmServer_PasswordProperty, value); }
		}

		public static ConnectionProfilesManager ConnectionProfilesManager
		{
			get { return m_ConnectionProfilesManager; }
			set { m_ConnectionProfilesManager = value; }
		}

		static UploadDialog()
		{
			ConnectionProfilesManager = new ConnectionProfilesManager();
		}

		public UploadDialog()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		/// <summary>
		/// A cleared selection leaves the fields holding the last profile's values. Picking a
		/// profile overwrites anything typed by hand.
		/// </summary>
		private void cbConnectionProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cbConnectionProfiles.SelectedItem != null)
			{
				ConnectionProfile connectionProfile = cbConnectionProfiles.SelectedItem as ConnectionProfile;

				this.AlarmServer_Address = connectionProfile.AlarmServerIdentity.Address;
				this.AlarmServer_UserName = connectionProfile.AlarmServerIdentity.UserName;
				this.AlarmServer_Password = connectionProfile.AlarmServerIdentity.Password;
			}
		}

		/// <summary>
		/// Validity depends only on the identity panel. When it reports errors, the user is shown a
		/// message box before true is returned.
		/// </summary>
		private bool HasErrors()
		{
			bool result = false;
			result |= this.alarmServerIdentityPanel.HasErrors();

			if (result == true)
			{
				RALROVO.Controls.Wpf.MessageBox.Show(this, RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.ValidationErrors_Message,
					RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.ValidationErrors_WindowTitle, RALROVO.Controls.Wpf.MessageBoxButton.OK);
			}

			return result;
		}

		/// <summary>
		/// Selects the first profile only when nothing is selected yet, and through
		/// SelectionChanged this also fills the three fields. An existing selection is left as it
		/// is after a new file loads.
		/// </summary>
		private void SelectFirstItem()
		{
			if (cbConnectionProfiles.SelectedItem == null && cbConnectionProfiles.Items.Count > 0)
			{
				cbConnectionProfiles.SelectedItem = cbConnectionProfiles.Items[0] as ConnectionProfile;
			}
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// On validation errors the dialog stays open with its values unchanged.
			if (HasErrors())
			{
				return;
			}
			// For a modal window, setting DialogResult closes the window and makes ShowDialog
			// return true.
			DialogResult = true;
		}

		private void OpenProfileButton_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
			openFileDialog.Title = RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.OpenConnectionProfilesFile;
			openFileDialog.AddExtension = true;
			openFileDialog.CheckFileExists = true;
			openFileDialog.Filter = RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.FileDialogFilter;
			openFileDialog.FilterIndex = 0;
			openFileDialog.Multiselect = false;
			openFileDialog.ValidateNames = true;

			// A cancelled file dialog changes nothing; only a confirmed file is loaded, and then
			// the first profile is auto-selected.
			if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ConnectionProfilesManager.Load(openFileDialog.FileName);
				SelectFirstItem();
			}
		}
	}
}
