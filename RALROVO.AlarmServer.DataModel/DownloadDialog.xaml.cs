/*
 * Shows a modal window where the user picks a stored connection profile and edits the address,
 * user name and password of up to three servers: alarm, domain and SCADA. The static constructor
 * registers the dependency properties and creates one ConnectionProfilesManager, which every
 * instance of the dialog shares. Each new dialog loads the history from isolated storage into that
 * manager, or adds a default profile if loading fails, and then selects a profile. Selecting a
 * profile copies its three identities into the dependency properties, which the XAML binds to
 * through DataContext. OK validates the visible sections, writes the edited values back into the
 * selected profile and saves the whole manager before closing.
 */
using RALROVO.Controls.Wpf;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = RALROVO.Controls.Wpf.MessageBox;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for DownloadDialog.xaml
	/// </summary>
	public partial class DownloadDialog : IconlessWindow
	{
		/// <summary>
		/// Create static constructor to specify initial DP values
		/// </summary>
		static DownloadDialog()
		{
			// All dependency properties are registered here instead of in field initializers, so
			// the fields must stay declared without initializers. Hide defaults to false, so each
			// server section is included unless the caller sets it. HasErrors and
			// UpdateSelectedItem skip any server whose Hide flag is true.
			AlarmServer_HideProperty = DependencyProperty.Register(
			    "AlarmServer_Hide", 
			    typeof(bool),
				typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = false });

			// Defaults to true. No code-behind in this class reads it, so it matters only through
			// bindings.
			AlarmServer_ShowOptionalCheckboxProperty = DependencyProperty.Register(
				"AlarmServer_ShowOptionalCheckbox",
				typeof(bool),
				typeof(DownloadDialog),
				new FrameworkPropertyMetadata { DefaultValue = true });

			// BindsTwoWayByDefault lets a bound control write the user's choice back without
			// declaring Mode=TwoWay. The default is true, so configuration download is selected
			// unless changed.
			AlarmServer_DownloadConfigurationProperty = DependencyProperty.Register(
				"AlarmServer_DownloadConfiguration",
				typeof(bool),
				typeof(DownloadDialog),
				new FrameworkPropertyMetadata { DefaultValue = true, BindsTwoWayByDefault = true });

			// Address, user name and password have no default, so they start as null.
			// cbConnectionProfiles_SelectionChanged fills them from the selected profile.
			AlarmServer_AddressProperty = DependencyProperty.Register(
				"AlarmServer_Address",
				typeof(string),
				typeof(DownloadDialog),
				new FrameworkPropertyMetadata());

			AlarmServer_UserNameProperty = DependencyProperty.Register(
				"AlarmServer_UserName",
				typeof(string), 
				typeof(DownloadDialog),
				new FrameworkPropertyMetadata());

            AlarmServer_PasswordProperty = DependencyProperty.Register( 
			  "AlarmServer_Password", 
			  typeof(string), 
			  typeof(DownloadDialog), 
			  new FrameworkPropertyMetadata());

            DomainServer_HideProperty = DependencyProperty.Register(
                "DomainServer_Hide",
                typeof(bool),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = false });

            DomainServer_ShowOptionalCheckboxProperty = DependencyProperty.Register(
                "DomainServer_ShowOptionalCheckbox",
                typeof(bool),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = true });

            DomainServer_DownloadConfigurationProperty = DependencyProperty.Register(
                "DomainServer_DownloadConfiguration",
                typeof(bool),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = true, BindsTwoWayByDefault = true });

            DomainServer_AddressProperty = DependencyProperty.Register(
                "DomainServer_Address",
                typeof(string),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata());

            DomainServer_UserNameProperty = DependencyProperty.Register(
                "DomainServer_UserName",
                typeof(string),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata());

            DomainServer_PasswordProperty = DependencyProperty.Register( 
              "DomainServer_Password", 
              typeof(string), 
              typeof(DownloadDialog), 
              new FrameworkPropertyMetadata());

            // A bool property with no explicit default, so it starts as false. Only the domain and
            // SCADA groups have this property, and no code in this class reads it.
            DomainServer_UseAlternativeConnectionProperty = DependencyProperty.Register(
               "DomainServer_UseAlternativeConnection",
               typeof(bool),
               typeof(DownloadDialog),
               new FrameworkPropertyMetadata());

            // The SCADA group repeats the domain group's property set and defaults one for one.
            SCADAServer_HideProperty = DependencyProperty.Register(
                "SCADAServer_Hide",
                typeof(bool),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = false });

            SCADAServer_ShowOptionalCheckboxProperty = DependencyProperty.Register(
                "SCADAServer_ShowOptionalCheckbox",
                typeof(bool),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = true });

            SCADAServer_DownloadConfigurationProperty = DependencyProperty.Register(
                "SCADAServer_DownloadConfiguration",
                typeof(bool),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata { DefaultValue = true, BindsTwoWayByDefault = true });

            SCADAServer_AddressProperty = DependencyProperty.Register(
                "SCADAServer_Address",
                typeof(string),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata());

            SCADAServer_UserNameProperty = DependencyProperty.Register(
                "SCADAServer_UserName",
                typeof(string),
                typeof(DownloadDialog),
                new FrameworkPropertyMetadata());

            SCADAServer_PasswordProperty = DependencyProperty.Register(
              "SCADAServer_Password",
              typeof(string),
              typeof(DownloadDialog),
              new FrameworkPropertyMetadata());

            SCADAServer_UseAlternativeConnectionProperty = DependencyProperty.Register(
               "SCADAServer_UseAlternativeConnection",
               typeof(bool),
               typeof(DownloadDialog),
               new FrameworkPropertyMetadata());

            // Runs once per process, when the type is first used. Because the static property
            // below has a public setter, a caller can replace the manager, and every dialog
            // created after that uses the replacement.
            ConnectionProfilesManager = new ConnectionProfilesManager();
        }

		#region DP AlarmServer_Hide

		public static readonly DependencyProperty AlarmServer_HideProperty;

		/// <summary>
		/// WPF bindings call GetValue and SetValue on the dependency property directly. Logic added
		/// to this wrapper, or to any wrapper below, would be bypassed by XAML bindings.
		/// </summary>
		public bool AlarmServer_Hide
		{
			get { return (bool)GetValue(AlarmServer_HideProperty); }
			set { SetValue(AlarmServer_HideProperty, value); }
		}

		#endregion

		#region DP AlarmServer_ShowOptionalCheckbox

		public static readonly DependencyProperty AlarmServer_ShowOptionalCheckboxProperty;

		public bool AlarmServer_ShowOptionalCheckbox
		{
			get { return (bool)GetValue(AlarmServer_ShowOptionalCheckboxProperty); }
			set { SetValue(AlarmServer_ShowOptionalCheckboxProperty, value); }
		}

		#endregion

		#region DP AlarmServer_DownloadConfiguration

		public static readonly DependencyProperty AlarmServer_DownloadConfigurationProperty;

		public bool AlarmServer_DownloadConfiguration
		{
			get { return (bool)GetValue(AlarmServer_DownloadConfigurationProperty); }
			set { SetValue(AlarmServer_DownloadConfigurationProperty, value); }
		}

		#endregion

		#region DP AlarmServer_Address

        public static readonly DependencyProperty AlarmServer_AddressProperty;

		public string AlarmServer_Address
		{
			get { return (string)GetValue(AlarmServer_AddressProperty); }
            set { SetValue(AlarmServer_AddressProperty, value); }
		}

		#endregion

		#region DP AlarmServer_UserName

		public static readonly DependencyProperty AlarmServer_UserNameProperty;

		public string AlarmServer_UserName
		{
			get { return (string)GetValue(AlarmServer_UserNameProperty); }
            set { SetValue(AlarmServer_UserNameProperty, value); }
		}

		#endregion

        #region DP AlarmServer_Password

        public static readonly DependencyProperty AlarmServer_PasswordProperty;

        public string AlarmServer_Password
        {
          get { return (string)this.GetValue(AlarmServer_PasswordProperty); }
          set { this.SetValue(AlarmServer_PasswordProperty, value); }
        }

        #endregion

        #region DP DomainServer_Hide

        public static readonly DependencyProperty DomainServer_HideProperty;

        public bool DomainServer_Hide
        {
            get { return (bool)GetValue(DomainServer_HideProperty); }
            set { SetValue(DomainServer_HideProperty, value); }
        }

        #endregion

        #region DP DomainServer_ShowOptionalCheckbox

        public static readonly DependencyProperty DomainServer_ShowOptionalCheckboxProperty;

        public bool DomainServer_ShowOptionalCheckbox
        {
            get { return (bool)GetValue(DomainServer_ShowOptionalCheckboxProperty); }
            set { SetValue(DomainServer_ShowOptionalCheckboxProperty, value); }
        }

        #endregion

        #region DP DomainServer_DownloadConfiguration

        public static readonly DependencyProperty DomainServer_DownloadConfigurationProperty;

        public bool DomainServer_DownloadConfiguration
        {
            get { return (bool)GetValue(DomainServer_DownloadConfigurationProperty); }
            set { SetValue(DomainServer_DownloadConfigurationProperty, value); }
        }

        #endregion

        #region DP DomainServer_Address

        public static readonly DependencyProperty DomainServer_AddressProperty;

        public string DomainServer_Address
        {
            get { return (string)GetValue(DomainServer_AddressProperty); }
            set { SetValue(DomainServer_AddressProperty, value); }
        }

        #endregion

        #region DP DomainServer_UserName

        public static readonly DependencyProperty DomainServer_UserNameProperty;

        public string DomainServer_UserName
        {
            get { return (string)GetValue(DomainServer_UserNameProperty); }
            set { SetValue(DomainServer_UserNameProperty, value); }
        }

        #endregion

        #region DP DomainServer_Password

        public static readonly DependencyProperty DomainServer_PasswordProperty;

        public string DomainServer_Password
        {
            get { return (string)GetValue(DomainServer_PasswordProperty); }
            set { SetValue(DomainServer_PasswordProperty, value); }
        }

        #endregion

        #region DP DomainServer_UseAlternativeConnection

        public static readonly DependencyProperty DomainServer_UseAlternativeConnectionProperty;

        public bool DomainServer_UseAlternativeConnection
        {
            get { return (bool)GetValue(DomainServer_UseAlternativeConnectionProperty); }
            set { SetValue(DomainServer_UseAlternativeConnectionProperty, value); }
        }

        #endregion

        #region DP SCADAServer_Hide

        public static readonly DependencyProperty SCADAServer_HideProperty;

        public bool SCADAServer_Hide
        {
            get { return (bool)GetValue(SCADAServer_HideProperty); }
            set { SetValue(SCADAServer_HideProperty, value); }
        }

        #endregion

        #region DP SCADAServer_ShowOptionalCheckbox

        public static readonly DependencyProperty SCADAServer_ShowOptionalCheckboxProperty;

        public bool SCADAServer_ShowOptionalCheckbox
        {
            get { return (bool)GetValue(SCADAServer_ShowOptionalCheckboxProperty); }
            set { SetValue(SCADAServer_ShowOptionalCheckboxProperty, value); }
        }

        #endregion

        #region DP SCADAServer_DownloadConfiguration

        public static readonly DependencyProperty SCADAServer_DownloadConfigurationProperty;

        public bool SCADAServer_DownloadConfiguration
        {
            get { return (bool)GetValue(SCADAServer_DownloadConfigurationProperty); }
            set { SetValue(SCADAServer_DownloadConfigurationProperty, value); }
        }

        #endregion

        #region DP SCADAServer_Address

        public static readonly DependencyProperty SCADAServer_AddressProperty;

        public string SCADAServer_Address
        {
            get { return (string)GetValue(SCADAServer_AddressProperty); }
            set { SetValue(SCADAServer_AddressProperty, value); }
        }

        #endregion

        #region DP SCADAServer_UserName

        public static readonly DependencyProperty SCADAServer_UserNameProperty;

        public string SCADAServer_UserName
        {
            get { return (string)GetValue(SCADAServer_UserNameProperty); }
            set { SetValue(SCADAServer_UserNameProperty, value); }
        }

        #endregion

        #region DP SCADAServer_Password

        public static readonly DependencyProperty SCADAServer_PasswordProperty;

        public string SCADAServer_Password
        {
            get { return (string)GetValue(SCADAServer_PasswordProperty); }
            set { SetValue(SCADAServer_PasswordProperty, value); }
        }

        #endregion

        #region DP SCADAServer_UseAlternativeConnection

        public static readonly DependencyProperty SCADAServer_UseAlternativeConnectionProperty;

        public bool SCADAServer_UseAlternativeConnection
        {
            get { return (bool)GetValue(SCADAServer_UseAlternativeConnectionProperty); }
            set { SetValue(SCADAServer_UseAlternativeConnectionProperty, value); }
        }

        #endregion

        /// <summary>
		/// Name of the file containing the download history
		/// </summary>
        public static string DOWNLOAD_DIALOG_HISTORY_ISOLATED_STORAGE_FILENAME = "DownloadDialogHistory.ConnectionProfiles";

        /// <summary>
		/// connection profiles manager
		/// </summary>
        private static ConnectionProfilesManager m_ConnectionProfilesManager;
        /// <summary>
        /// Static, so every dialog instance in the process reads and writes the same set of
        /// profiles. Each constructor also loads the history again into this same object.
        /// </summary>
        public static ConnectionProfilesManager ConnectionProfilesManager
        {
            get { return m_ConnectionProfilesManager; }
            set { m_ConnectionProfilesManager = value; }
        }

		/// <summary>
		/// Constructor
		/// </summary>
		public DownloadDialog()
		{
			// Required to initialize variables
			InitializeComponent();

			// history files handling
			InitializeHistory();

			// With the window as its own DataContext, XAML bindings resolve against the dependency
			// properties above. It is assigned after the history is loaded and a profile is
			// selected.
			DataContext = this;
		}

		/// <summary>
		/// Initializes the History with the last values used
		/// or uses default values if history file can not be read
		/// </summary>
		private void InitializeHistory()
		{
			// The bare catch handles every failure in the same way: a missing file, an unreadable
			// store, or an exception thrown by Load.
			try
			{
				// The store is scoped to the current user and to this assembly, so each user keeps
				// a separate history.
				using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForAssembly())
				{
					// FileMode.Open throws when the file does not exist, which sends a first run
					// into the catch block.
					using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(DOWNLOAD_DIALOG_HISTORY_ISOLATED_STORAGE_FILENAME, FileMode.Open, FileAccess.Read, isolatedStorageFile))
					{
						ConnectionProfilesManager.Load(fileStream, false);
                    }
				}
			}
			catch
			{
				// The settings file does not exist. This is the first time the program
				// is used on this computer or the file has been deleted
				ConnectionProfile defaultConnectionProfile = new ConnectionProfile();
				// The profile is added first and its identities are filled in afterwards.
				ConnectionProfilesManager.AddConnectionProfile(defaultConnectionProfile);
				// The seeded values for all three identities exist only in memory. They reach the
				// history file only when OK calls PersistHistory.
				defaultConnectionProfile.AlarmServerIdentity.Address = @"net.tcp://172.16.0.27:8510/JalmeDorAlarmServer";
				defaultConnectionProfile.AlarmServerIdentity.UserName = @"admin";
				defaultConnectionProfile.AlarmServerIdentity.Password = @"<password>";

                defaultConnectionProfile.DomainServerIdentity.Address = @"net.tcp://172.16.0.27:8501/JalmeDorDomainEditor";
                defaultConnectionProfile.DomainServerIdentity.UserName = @"admin";
                defaultConnectionProfile.DomainServerIdentity.Password = @"<password>";

                defaultConnectionProfile.SCADAServerIdentity.Address = @"net.tcp://localhost:8510/SCADAServer";
                defaultConnectionProfile.SCADAServerIdentity.UserName = @"admin";
                defaultConnectionProfile.SCADAServerIdentity.Password = @"<password>";
			}

			// Runs on both paths, whether the history was loaded or a default profile was seeded.
			SelectSelectedOrFirstItem();
		}

		/// <summary>
		/// Persist the history to isolated storage
		/// </summary>
		private void PersistHistory()
		{
			using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForAssembly())
			{
				// FileMode.Create replaces any existing file, so the saved file holds exactly the
				// manager's current profiles. Nothing here catches exceptions, so a write failure
				// propagates to OKButton_Click and DialogResult is never set.
				using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(DOWNLOAD_DIALOG_HISTORY_ISOLATED_STORAGE_FILENAME, System.IO.FileMode.Create, FileAccess.Write, isolatedStorageFile))
				{
					ConnectionProfilesManager.Save(fileStream);
				}
			}
		}

		/// <summary>
		/// Checks for errors and shows a messagebox in case of errors
		/// </summary>
		/// <returns>True, if there are validation errors</returns>
		private bool HasErrors()
		{
			// The flags are combined with |= rather than ||, so every visible panel is checked
			// even after an earlier one has failed. Example: alarm panel fails, domain hidden,
			// SCADA passes, so the result is true and one message box is shown.
			bool hasErrors = false;

			if (!AlarmServer_Hide)
			{
				hasErrors |= alarmServerIdentityPanel.HasErrors();
			}

            if (!DomainServer_Hide)
            {
                hasErrors |= domainServerIdentityPanel.HasErrors();
            }

            if (!SCADAServer_Hide)
            {
                hasErrors |= scadaServerIdentityPanel.HasErrors();
            }

			if (hasErrors)
			{
				// Only one message box is shown, however many panels failed.
				MessageBox.Show(
					this,
                    RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.ValidationErrors_Message,
                    RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.ValidationErrors_WindowTitle,
                    RALROVO.Controls.Wpf.MessageBoxButton.OK
				);
			}

			return hasErrors;
		}

		/// <summary>
		/// On dialog OK, the selected ConnectionProfile gets updated with the
		/// contained alarmServerIdentity, domainServerIdentity and scadaServerIdentity
		/// information
		/// </summary>
		private void UpdateSelectedItem()
		{
			// If the combo box has no selection, there is no profile to update.
			ConnectionProfile currentConnectionProfile = (cbConnectionProfiles.SelectedItem as ConnectionProfile);
			if (currentConnectionProfile == null)
			{
				return;
			}

			// A hidden section leaves the profile's stored values unchanged, so hiding a server
			// does not erase its saved credentials.
			if (!AlarmServer_Hide)
			{
				currentConnectionProfile.AlarmServerIdentity.Address = AlarmServer_Address;
				currentConnectionProfile.AlarmServerIdentity.UserName = AlarmServer_UserName;
				currentConnectionProfile.AlarmServerIdentity.Password = AlarmServer_Password;
			}

			if (!DomainServer_Hide)
            {
				currentConnectionProfile.DomainServerIdentity.Address = DomainServer_Address;
				currentConnectionProfile.DomainServerIdentity.UserName = DomainServer_UserName;
				currentConnectionProfile.DomainServerIdentity.Password = DomainServer_Password;
            }

			if (!SCADAServer_Hide)
            {
				currentConnectionProfile.SCADAServerIdentity.Address = SCADAServer_Address;
				currentConnectionProfile.SCADAServerIdentity.UserName = SCADAServer_UserName;
				currentConnectionProfile.SCADAServerIdentity.Password = SCADAServer_Password;
            }
		}

		/// <summary>
		/// Sets the selected item to the item which has selected == true or to the first item
		/// of the list
		/// </summary>
		private void SelectSelectedOrFirstItem()
		{
			// Select current element
			cbConnectionProfiles.SelectedItem = ConnectionProfilesManager.GetSelectedConnectionProfile(true);

			// If there is no current element, select the first one (if there is any item)
			if (cbConnectionProfiles.SelectedItem == null && cbConnectionProfiles.Items.Count > 0)
			{
				// This fallback applies only when the manager reports no selected profile. If the
				// list is empty, the selection stays null and the fields keep whatever values they
				// had before.
				cbConnectionProfiles.SelectedItem = cbConnectionProfiles.Items[0] as ConnectionProfile;
			}
		}

		/// <summary>
		/// Updates the address, user name and password of each server
		/// if the selected item of the ConnectionProfiles combobox changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbConnectionProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedItem is null when the selection is cleared, for example after the last
			// profile is removed. In that case the fields keep their previous values.
			if (cbConnectionProfiles.SelectedItem != null)
			{
				ConnectionProfile profile = cbConnectionProfiles.SelectedItem as ConnectionProfile;
				// Records the choice in the manager, so that later calls to
				// SelectSelectedOrFirstItem return this profile.
				ConnectionProfilesManager.SetSelectedConnectionProfile(profile);

				// This overwrites any unsaved edits in the fields. Edits are written back only on
				// OK, so switching profiles discards them.
				AlarmServer_Address = profile.AlarmServerIdentity.Address;
				AlarmServer_UserName = profile.AlarmServerIdentity.UserName;
				AlarmServer_Password = profile.AlarmServerIdentity.Password;

				DomainServer_Address = profile.DomainServerIdentity.Address;
				DomainServer_UserName = profile.DomainServerIdentity.UserName;
				DomainServer_Password = profile.DomainServerIdentity.Password;

				SCADAServer_Address = profile.SCADAServerIdentity.Address;
				SCADAServer_UserName = profile.SCADAServerIdentity.UserName;
				SCADAServer_Password = profile.SCADAServerIdentity.Password;
			}
		}

		/// <summary>
		/// Removes the selected ConnectionProfile
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			if (cbConnectionProfiles.SelectedItem == null)
			{
				return;
			}

			// The removal is in memory only. It reaches the history file only if OK is pressed
			// later, because only PersistHistory writes the file.
			ConnectionProfilesManager.RemoveConnectionProfile(cbConnectionProfiles.SelectedItem as ConnectionProfile);
			// Selects a replacement profile, which raises SelectionChanged and refreshes the
			// fields.
			SelectSelectedOrFirstItem();
		}

		/// <summary>
		/// On OK Button, data is validated, updated in the selected item of the history
		/// and the history is persisted
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Validation runs first, so invalid values never reach the profile or the history
			// file.
			if (HasErrors())
			{
				return;
			}

			// Must run before PersistHistory so that the saved file contains the values just
			// edited.
			UpdateSelectedItem();
			PersistHistory();
			// Setting DialogResult on a window shown with ShowDialog also closes it.
			DialogResult = true;
		}

		/// <summary>
		/// Opens another profiles file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void OpenProfileButton_Click(object sender, RoutedEventArgs e)
		{
			// This is the Windows Forms file dialog, which is why the DialogResult comparison
			// below names the Windows Forms type.
			OpenFileDialog openDialog = new OpenFileDialog();

            openDialog.Title = RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.OpenConnectionProfilesFile;
			openDialog.AddExtension = true;
			openDialog.CheckFileExists = true;
            openDialog.Filter = RALROVO.AlarmServer.DataModel.Resources.ConnectionProfilesEditorDialog.FileDialogFilter;
			openDialog.FilterIndex = 0;
			openDialog.Multiselect = false;
			openDialog.ValidateNames = true;

			// Cancelling leaves the shared manager untouched.
			if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The loaded profiles go into the shared manager in memory. They are written to
				// isolated storage only on a later OK.
				ConnectionProfilesManager.Load(openDialog.FileName, true, true);
				SelectSelectedOrFirstItem();
			}
		}

		/// <summary>
		/// Opens the connection profile editor
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ProfilesEditorButton_Click(object sender, RoutedEventArgs e)
		{
			Window newWindow = new ConnectionProfilesEditorDialog();
            // The editor's owner is the application's first open window, not this dialog.
            newWindow.Owner = Application.Current.Windows[0];
			// Blocks until the editor closes.
			newWindow.ShowDialog();
		}


	}
}
