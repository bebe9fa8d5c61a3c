using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RALROVO.Controls.Wpf;

namespace RALROVO.Dialogs.Wpf
{
    /// <summary>
    /// Lets the user choose a connection profile, and edit, add or delete profiles. For each kind
    /// of server asked for, the chosen profile's identity (address, user name, password) is shown;
    /// the checkable kinds can be left out of the connection. OK keeps all profiles through
    /// ConnectionProfilesService and closes with the chosen one in SelectedConnectionProfile.
    /// </summary>
    public partial class ConnectionDialog : IconlessWindow
    {
        #region Fields

        private readonly string[] m_ServerKinds;
        private readonly string[] m_CheckableServerKinds;
        private readonly ObservableCollection<ConnectionProfile> m_ConnectionProfiles = new ObservableCollection<ConnectionProfile>();

        #endregion

        #region Ctor

        /// <param name="serverKinds">the kinds of server the profile must name</param>
        /// <param name="checkableServerKinds">those the user may leave out, or null for none</param>
        public ConnectionDialog(string[] serverKinds, string[] checkableServerKinds)
        {
            InitializeComponent();
            m_ServerKinds = serverKinds;
            m_CheckableServerKinds = checkableServerKinds ?? new string[0];
            cbConnectionProfiles.ItemsSource = m_ConnectionProfiles;
            this.Loaded += ConnectionDialog_Loaded;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Keeps the profiles; set it before ShowDialog.
        /// </summary>
        public ConnectionProfilesService ConnectionProfilesService { get; set; }

        /// <summary>
        /// The profile chosen with OK; every kind of server asked for has an identity in it.
        /// </summary>
        public ConnectionProfile SelectedConnectionProfile { get; private set; }

        #endregion

        #region Handlers

        /// <summary>
        /// The kept profiles are offered, the first one chosen; a new profile is made when none is
        /// kept yet.
        /// </summary>
        private void ConnectionDialog_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (ConnectionProfile connectionProfile in ConnectionProfilesService.LoadConnectionProfiles())
            {
                m_ConnectionProfiles.Add(connectionProfile);
            }
            if (m_ConnectionProfiles.Count == 0)
            {
                AddConnectionProfile();
            }
            cbConnectionProfiles.SelectedIndex = 0;
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            cbConnectionProfiles.SelectedItem = AddConnectionProfile();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            ConnectionProfile connectionProfile = cbConnectionProfiles.SelectedItem as ConnectionProfile;
            if (connectionProfile != null)
            {
                m_ConnectionProfiles.Remove(connectionProfile);
                cbConnectionProfiles.SelectedIndex = m_ConnectionProfiles.Count - 1;
            }
        }

        private void cbConnectionProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowServerIdentities(cbConnectionProfiles.SelectedItem as ConnectionProfile);
        }

        /// <summary>
        /// Each server to connect to needs an absolute URI as its address.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ConnectionProfile connectionProfile = cbConnectionProfiles.SelectedItem as ConnectionProfile;
            if (connectionProfile == null)
            {
                tbError.Text = "Choose a connection profile.";
                return;
            }
            foreach (string serverKind in m_ServerKinds)
            {
                ServerIdentity serverIdentity = connectionProfile.GetOrAddServerIdentity(serverKind);
                Uri uri;
                if (serverIdentity.IsChecked && !Uri.TryCreate(serverIdentity.Address, UriKind.Absolute, out uri))
                {
                    tbError.Text = serverKind + ": the address must be an absolute URI, for example net.tcp://localhost:8510/AlarmServer.";
                    return;
                }
            }

            ConnectionProfilesService.SaveConnectionProfiles(m_ConnectionProfiles);
            SelectedConnectionProfile = connectionProfile;
            this.DialogResult = true;
        }

        #endregion

        #region Private Methods

        private ConnectionProfile AddConnectionProfile()
        {
            ConnectionProfile connectionProfile = new ConnectionProfile();
            connectionProfile.Name = "Profile " + (m_ConnectionProfiles.Count + 1);
            m_ConnectionProfiles.Add(connectionProfile);
            return connectionProfile;
        }

        /// <summary>
        /// One group per kind of server, bound to the profile's identity of that kind. A kind that
        /// cannot be left out is always checked.
        /// </summary>
        private void ShowServerIdentities(ConnectionProfile connectionProfile)
        {
            spServers.Children.Clear();
            tbError.Text = string.Empty;
            if (connectionProfile == null)
            {
                return;
            }

            foreach (string serverKind in m_ServerKinds)
            {
                ServerIdentity serverIdentity = connectionProfile.GetOrAddServerIdentity(serverKind);
                GroupBox groupBox = new GroupBox();
                groupBox.Margin = new Thickness(0, 0, 0, 6);
                if (m_CheckableServerKinds.Contains(serverKind))
                {
                    CheckBox checkBox = new CheckBox();
                    checkBox.Content = serverKind;
                    checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked") { Source = serverIdentity });
                    groupBox.Header = checkBox;
                }
                else
                {
                    serverIdentity.IsChecked = true;
                    groupBox.Header = serverKind;
                }

                StackPanel fields = new StackPanel();
                fields.Margin = new Thickness(4);
                AddTextField(fields, "Address", serverIdentity, "Address");
                AddTextField(fields, "User name", serverIdentity, "UserName");
                fields.Children.Add(new TextBlock { Text = "Password" });
                PasswordBox passwordBox = new PasswordBox();
                passwordBox.Password = serverIdentity.Password ?? string.Empty;
                passwordBox.PasswordChanged += (s, args) => serverIdentity.Password = passwordBox.Password;
                fields.Children.Add(passwordBox);
                groupBox.Content = fields;
                spServers.Children.Add(groupBox);
            }
        }

        private static void AddTextField(Panel fields, string label, ServerIdentity serverIdentity, string path)
        {
            fields.Children.Add(new TextBlock { Text = label });
            TextBox textBox = new TextBox();
            textBox.Margin = new Thickness(0, 0, 0, 4);
            textBox.SetBinding(TextBox.TextProperty, new Binding(path) { Source = serverIdentity, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            fields.Children.Add(textBox);
        }

        #endregion
    }
}
