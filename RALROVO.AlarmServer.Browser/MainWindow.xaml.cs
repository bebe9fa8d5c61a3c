using System;
using System.Reflection;
using System.Windows;
using RALROVO.AlarmServer.DataModel;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.AlarmServer.Messaging;
using RALROVO.DataModel;
using RALROVO.Dialogs.Wpf;
using ApplicationCommandsResources = RALROVO.AlarmServer.Browser.Resources.ApplicationCommands;

namespace RALROVO.AlarmServer.Browser
{
    /// <summary>
    /// The Alarm Server Browser's main window: the ribbon, the browser control with its view model
    /// and the status bar. It starts from the application configuration (AppConfig.Current).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The ribbon, the context menu and the status bar raise the view model's commands
            // from outside the control, so the window binds them too.
            foreach (CommandModel commandModel in this.AlarmServerBrowser.Commands)
            {
                this.CommandBindings.Add(commandModel.CreateCommandBinding(this.AlarmServerBrowser));
            }
        }

        /// <summary>
        /// The view model of the browser control.
        /// </summary>
        public AlarmServerBrowser AlarmServerBrowser
        {
            get { return this.ucAlarmServerBrowser.AlarmServerBrowser; }
        }

        /// <summary>
        /// Once the window is shown (the dialogs take it as their owner): the message log folder,
        /// the simple layout, the connection to the configured server and its saved settings. A
        /// configuration that could not be read starts nothing.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            AppConfig appConfig = AppConfig.Current;
            if (appConfig.Error)
            {
                return;
            }
            MessageLog.Folder = Environment.ExpandEnvironmentVariables(appConfig.MessageLogSettings.Path ?? string.Empty);
            if (appConfig.SimpleViewMode)
            {
                this.AlarmServerBrowser.Layout = Layout.Simple;
            }
            if (!string.IsNullOrEmpty(appConfig.Uri))
            {
                this.AlarmServerBrowser.ConnectToServer(appConfig.Uri, appConfig.UserName, appConfig.Password, true);
                // Settings are kept per server, so they are loaded only once connected.
                if (appConfig.LoadSettingsOnStartup && this.AlarmServerBrowser.AlarmServerConfiguration.IsActive)
                {
                    this.AlarmServerBrowser.LoadSettingsForConnection();
                }
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DefaultLayout_Click(object sender, RoutedEventArgs e)
        {
            this.AlarmServerBrowser.Layout = Layout.Default;
        }

        private void SimpleLayout_Click(object sender, RoutedEventArgs e)
        {
            this.AlarmServerBrowser.Layout = Layout.Simple;
        }

        /// <summary>
        /// The whole message log of the last day.
        /// </summary>
        private void MessageLog_Click(object sender, RoutedEventArgs e)
        {
            MessageLogDialog messageLogDialog = new MessageLogDialog();
            messageLogDialog.Owner = this;
            messageLogDialog.SetTimePeriod(TimePeriod.LastDay);
            messageLogDialog.ShowDialog();
        }

        /// <summary>
        /// Edits the connection profiles that Connect offers; OK keeps them.
        /// </summary>
        private void ConnectionProfilesEditor_Click(object sender, RoutedEventArgs e)
        {
            ConnectionDialog connectionDialog = new ConnectionDialog(new string[] { "AlarmServer" }, null);
            connectionDialog.ConnectionProfilesService = new FileConnectionProfilesService();
            connectionDialog.Owner = this;
            connectionDialog.Title = ApplicationCommandsResources.ConnectionProfilesEditor;
            connectionDialog.ShowDialog();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            RALROVO.Controls.Wpf.MessageBox.Show(this, "RALROVO Alarm Server Browser " + Assembly.GetExecutingAssembly().GetName().Version,
                ApplicationCommandsResources.About, RALROVO.Controls.Wpf.MessageBoxButton.OK);
        }
    }
}
