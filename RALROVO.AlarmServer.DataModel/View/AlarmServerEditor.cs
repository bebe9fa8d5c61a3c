/*
 * Holds the editing state for one alarm server configuration and offers every user action on it as
 * a routed command. The data-layer editor in m_AlarmServerEditor owns the real configuration,
 * domain server data and history. The three view-side wrappers (AlarmServerConfiguration,
 * DomainServerConfiguration, History) are fixed instances that the commands point at the editor's
 * parts through their Set and Unset calls. Each action is a nested CommandModel subclass pairing a
 * routed command with OnCanExecute and OnExecute; the constructor creates all of them through
 * InitializeCommands. NewConfiguration, Open and a successful Download fill the editor, push its
 * parts into the wrappers and set DataLoaded, which Save, SaveAs and Upload require. Tree,
 * clipboard and alarm state commands act on SelectedItems and SelectedItem, which the view keeps
 * current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

using System.Windows;
using System.Windows.Input;

using RALROVO.Core.Access.Client;
using RALROVO.Core.Access.Server;

using RALROVO.ApplicationModel;
using RALROVO.Controls.Wpf;
using RALROVO.DataModel;
using RALROVO.DataModel.Helpers;
using RALROVO.AlarmServer.ApplicationModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Access;
using RALROVO.Core.Access.Server;
using RALROVO.Dialogs.Wpf;
using System.Windows.Forms;
using RALROVO.AlarmServer.ServerAccess;

using RALROVO.AlarmServer.DataModel.View;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.Shared.Data;

namespace RALROVO.AlarmServer.DataModel.View
{
	//#####################################################################################

	public class AlarmServerEditor : RALROVO.DataModel.ViewModelBase
	{
		//#####################################################################################

		protected RALROVO.AlarmServer.DataModel.Data.AlarmServerEditor m_AlarmServerEditor;

		#region Commands

		/// <summary>
		/// Each command property holds one nested CommandModel created in InitializeCommands. The
		/// setters are public, but replacing a property later does not change the entry already
		/// stored in the Commands array there.
		/// </summary>
		public RALROVO.DataModel.CommandModel NewConfiguration { get; set; }
		public RALROVO.DataModel.CommandModel Open { get; set; }
		public RALROVO.DataModel.CommandModel Save { get; set; }
		public RALROVO.DataModel.CommandModel SaveAs { get; set; }
		public RALROVO.DataModel.CommandModel Download { get; set; }
		public RALROVO.DataModel.CommandModel Upload { get; set; }
		public RALROVO.DataModel.CommandModel StartRefresh { get; set; }
		public RALROVO.DataModel.CommandModel StopRefresh { get; set; }

		public RALROVO.DataModel.CommandModel GetHistory { get; set; }
		public RALROVO.DataModel.CommandModel SetAlarmActive { get; set; }
		public RALROVO.DataModel.CommandModel SetAlarmActiveAcknowledged { get; set; }
		public RALROVO.DataModel.CommandModel SetAlarmActiveAcknowledgedMemory { get; set; }
		public RALROVO.DataModel.CommandModel SetAlarmMemory { get; set; }
		public RALROVO.DataModel.CommandModel SetAlarmOk { get; set; }
		public RALROVO.DataModel.CommandModel Properties { get; set; }
		public RALROVO.DataModel.CommandModel BlockAlarm { get; set; }
		public RALROVO.DataModel.CommandModel DomainServerConnectionSettings { get; set; }
		public RALROVO.DataModel.CommandModel NewFolder { get; set; }
		public RALROVO.DataModel.CommandModel NewAlarmPoint { get; set; }
		public RALROVO.DataModel.CommandModel InsertAlarmPoints { get; set; }
		public RALROVO.DataModel.CommandModel Remove { get; set; }
		public RALROVO.DataModel.CommandModel NewAlarmTree { get; set; }
		public RALROVO.DataModel.CommandModel Cut { get; set; }
		public RALROVO.DataModel.CommandModel Copy { get; set; }
		public RALROVO.DataModel.CommandModel Paste { get; set; }
		public RALROVO.DataModel.CommandModel Undo { get; set; }
		public RALROVO.DataModel.CommandModel Redo { get; set; }

		/// <summary>
		/// Used by the view to ask for a node to be selected; see SelectItemCommand and
		/// DoSelectItem.
		/// </summary>
		public RALROVO.DataModel.CommandModel SelectItem { get; set; }

		#region Command definitions

		#region NewConfiguration

		/// <summary>
		/// Always enabled. Starts a blank configuration: a new data-layer editor, optional domain
		/// server data from a connection dialog, and always an empty alarm server configuration.
		/// </summary>
		private class NewConfigurationCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.NewConfiguration;
				}
			}

			public NewConfigurationCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				e.CanExecute = true;
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				// target is cast without a null check, so these commands only work when the target
				// is this view model type.
				var view_AlarmServerEditor = target as AlarmServerEditor;
				var downloadConfigurationDialog = new DownloadDialog();
				// Every dialog in this class is owned by the first open application window, which
				// must exist when a command runs.
				downloadConfigurationDialog.Owner = System.Windows.Application.Current.Windows[0];
				downloadConfigurationDialog.Title = Resources.AlarmServerEditor.DownloadDomainServerConfiguration;
				// Only the domain server fields stay visible, because a new configuration needs
				// only domain server data.
				downloadConfigurationDialog.AlarmServer_Hide = true;
				downloadConfigurationDialog.SCADAServer_Hide = true;
				downloadConfigurationDialog.DomainServer_ShowOptionalCheckbox = false;
				// The new editor replaces the current one before the dialog opens. Pressing Cancel
				// therefore still drops the previous configuration instead of keeping it.
				var alarmServerEditorConfiguration = new RALROVO.AlarmServer.DataModel.Data.AlarmServerEditor();
				view_AlarmServerEditor.m_AlarmServerEditor = alarmServerEditorConfiguration;
				if (downloadConfigurationDialog.ShowDialog() == true)
				{
					// The download runs on the UI thread with the address, user and password typed
					// into the dialog. The window blocks until it returns; without a connection it
					// returns null after its message, and the configuration stays without domain data.
					var downloadedDomainServerConfiguration = RALROVO.AlarmServer.DataModel.Core.DomainServerConfiguration.DownloadData(downloadConfigurationDialog.DomainServer_Address, downloadConfigurationDialog.DomainServer_UserName, downloadConfigurationDialog.DomainServer_Password);
					if (downloadedDomainServerConfiguration != null)
					{
						// The downloaded core data is wrapped in a data-layer object before it is
						// stored, because the editor and the view wrapper both work with that
						// type.
						var domainServerConfiguration = new Data.DomainServerConfiguration(downloadedDomainServerConfiguration);
						alarmServerEditorConfiguration.DomainServerConfiguration = domainServerConfiguration;

						// The view wrapper is pointed at the object held by the editor, so both
						// refer to the same domain data.
						view_AlarmServerEditor.DomainServerConfiguration.SetDomainServerConfiguration(alarmServerEditorConfiguration.DomainServerConfiguration);
					}
				}

				// The alarm server configuration is always new and empty, whether the dialog was
				// confirmed, cancelled or the download returned null.
				alarmServerEditorConfiguration.AlarmServerConfiguration = new Data.AlarmServerConfiguration();
				view_AlarmServerEditor.AlarmServerConfiguration.SetAlarmServerConfiguration(alarmServerEditorConfiguration.AlarmServerConfiguration);
				// History is taken as the new editor's constructor left it; this command creates
				// none itself.
				view_AlarmServerEditor.History.SetHistory(alarmServerEditorConfiguration.History);
				// Set even after Cancel, so Save, SaveAs and Upload become available for the empty
				// configuration.
				view_AlarmServerEditor.DataLoaded = true;
			}
		}

		#endregion NewConfiguration

		#region Open

		/// <summary>
		/// Always enabled. Loads a configuration file chosen by the user into the data-layer editor
		/// and then rebinds all three view wrappers.
		/// </summary>
		private class OpenCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Open;
				}
			}

			public OpenCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				e.CanExecute = true;
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				// This is the Windows Forms dialog, so its result is compared against
				// DialogResult.OK rather than a nullable bool.
				var dlg = new OpenFileDialog();

				dlg.Title = Resources.AlarmServerEditor.OpenDataFile;
				dlg.AddExtension = true;
				// The dialog only returns paths to existing files, so Load is never given a name
				// that was typed but does not exist.
				dlg.CheckFileExists = true;
				dlg.Filter = Resources.AlarmServerEditor.FileDialogFilter;
				dlg.FilterIndex = 0;
				dlg.Multiselect = false;
				dlg.ValidateNames = true;
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// The current editor is reused when there is one, and Load fills it in place.
					// A new editor is only created when none exists yet, for example on the first
					// Open.
					var alarmServerEditorConfiguration = view_AlarmServerEditor.m_AlarmServerEditor;
					if (alarmServerEditorConfiguration == null)
					{
						alarmServerEditorConfiguration = new RALROVO.AlarmServer.DataModel.Data.AlarmServerEditor();
						view_AlarmServerEditor.m_AlarmServerEditor = alarmServerEditorConfiguration;
					}
					// Load must run before the Set calls below, because they read the parts Load
					// has just replaced.
					alarmServerEditorConfiguration.Load(dlg.FileName);

					view_AlarmServerEditor.DomainServerConfiguration.SetDomainServerConfiguration(alarmServerEditorConfiguration.DomainServerConfiguration);
					view_AlarmServerEditor.AlarmServerConfiguration.SetAlarmServerConfiguration(alarmServerEditorConfiguration.AlarmServerConfiguration);
					view_AlarmServerEditor.History.SetHistory(alarmServerEditorConfiguration.History);
					view_AlarmServerEditor.DataLoaded = true;
					// The title shows the file name as the editor stores it after loading.
					view_AlarmServerEditor.Title = alarmServerEditorConfiguration.FileName;
				}
			}
		}

		#endregion Open

		#region Save

		/// <summary>
		/// Saves to the file the editor already knows, or asks for a name when it has none.
		/// </summary>
		private class SaveCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Save;
				}
			}

			public SaveCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			/// <summary>
			/// Disabled until some command has set DataLoaded, so the editor is not empty here.
			/// </summary>
			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor.DataLoaded == false)
				{
					e.CanExecute = false;
				}
				else
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				// Only an empty FileName opens the Save dialog; any other value is saved in place
				// with the parameterless Save.
				if (view_AlarmServerEditor.m_AlarmServerEditor.FileName == string.Empty)
				{
					var dlg = new SaveFileDialog();

					dlg.Title = Resources.AlarmServerEditor.SaveDataFile;
					dlg.AddExtension = true;
					dlg.Filter = Resources.AlarmServerEditor.FileDialogFilter;
					dlg.FilterIndex = 0;
					dlg.ValidateNames = true;
					if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// The title is read back from the editor's FileName after saving, not
						// taken from the dialog.
						view_AlarmServerEditor.m_AlarmServerEditor.Save(dlg.FileName);
						view_AlarmServerEditor.Title = view_AlarmServerEditor.m_AlarmServerEditor.FileName;
					}
				}
				else
				{
					// Saves to the editor's current FileName without asking.
					view_AlarmServerEditor.m_AlarmServerEditor.Save();
					view_AlarmServerEditor.Title = view_AlarmServerEditor.m_AlarmServerEditor.FileName;
				}
			}
		}

		#endregion Save

		#region SaveAs

		/// <summary>
		/// Like Save, but always asks for a file name, even when the editor already has one.
		/// </summary>
		private class SaveAsCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SaveAs;
				}
			}

			public SaveAsCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			/// <summary>
			/// Same rule as Save: enabled only while DataLoaded is true.
			/// </summary>
			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor.DataLoaded == false)
				{
					e.CanExecute = false;
				}
				else
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				var dlg = new SaveFileDialog();

				dlg.Title = Resources.AlarmServerEditor.SaveDataFileAs;
				dlg.AddExtension = true;
				dlg.Filter = Resources.AlarmServerEditor.FileDialogFilter;
				dlg.FilterIndex = 0;
				dlg.ValidateNames = true;
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// Save with a path is the same call Save uses for a first save; the title
					// again follows the editor's FileName.
					view_AlarmServerEditor.m_AlarmServerEditor.Save(dlg.FileName);
					view_AlarmServerEditor.Title = view_AlarmServerEditor.m_AlarmServerEditor.FileName;
				}
			}
		}

		#endregion SaveAs

		#region Download

		/// <summary>
		/// Always enabled. Lets the user choose a connection profile and downloads the alarm server
		/// configuration, plus domain server data if that server is checked, into the editor.
		/// </summary>
		private class DownloadCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Download;
				}
			}

			public DownloadCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				e.CanExecute = true;
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				RALROVO.Dialogs.Wpf.ServerIdentity domainServerIdentity = null;
				RALROVO.Dialogs.Wpf.ServerIdentity alarmServerIdentity = null;

				// The two server keys listed here are the same keys later passed to
				// IsServerIdentityChecked and GetServerIdentity.
				var selectConnectionProfileDialog = new RALROVO.Dialogs.Wpf.ConnectionDialog(new string[] { "AlarmServer", "DomainServer" }, new string[] { "AlarmServer", "DomainServer" });
				selectConnectionProfileDialog.Owner = System.Windows.Application.Current.Windows[0]; ;
				// Connection profiles are read and stored by the file-based profile service.
				selectConnectionProfileDialog.ConnectionProfilesService = new RALROVO.Dialogs.Wpf.FileConnectionProfilesService();
				selectConnectionProfileDialog.Title = Resources.AlarmServerEditor.DownloadTitle;
				if (selectConnectionProfileDialog.ShowDialog() == true)
				{
					// Like Open, this reuses the current editor and only creates one when none
					// exists.
					var alarmServerEditorConfiguration = view_AlarmServerEditor.m_AlarmServerEditor;
					if (alarmServerEditorConfiguration == null)
					{
						alarmServerEditorConfiguration = new RALROVO.AlarmServer.DataModel.Data.AlarmServerEditor();
						view_AlarmServerEditor.m_AlarmServerEditor = alarmServerEditorConfiguration;
					}

					// Stays null when the domain server is not checked; it is then left out of the
					// work items below, since GroupWorkItem takes no null members.
					RALROVO.AlarmServer.ApplicationModel.DomainServerConfigurationDownloadWorker domainServerConfigurationDownloadWorker = null;
					// The domain server is optional. Its identity is kept for the title even if
					// the download does not succeed.
					if (selectConnectionProfileDialog.SelectedConnectionProfile.IsServerIdentityChecked("DomainServer") == true)
					{
						domainServerIdentity = selectConnectionProfileDialog.SelectedConnectionProfile.GetServerIdentity("DomainServer");
						domainServerConfigurationDownloadWorker = new DomainServerConfigurationDownloadWorker(domainServerIdentity);
					}

					RALROVO.AlarmServer.ApplicationModel.AlarmServerConfigurationDownloadWorker alarmServerConfigurationDownloadWorker = null;
					// The progress dialog and every data change live in this branch. If only the
					// domain server is checked, nothing is downloaded and only the title logic
					// below runs.
					if (selectConnectionProfileDialog.SelectedConnectionProfile.IsServerIdentityChecked("AlarmServer") == true)
					{
						alarmServerIdentity = selectConnectionProfileDialog.SelectedConnectionProfile.GetServerIdentity("AlarmServer");
						// The password is wrapped with encoding PlainText, and the same plain text goes
						// into the client credentials below. Both must agree on the encoding.
						var identity = new RALROVO.Core.Access.Server.ServerIdentity(alarmServerIdentity.Address, alarmServerIdentity.UserName, new RALROVO.Core.Access.Server.PasswordEntry(RALROVO.Core.Access.Server.PasswordEncoding.PlainText, alarmServerIdentity.Password));
						// The client address comes from the identity's Uri; the first argument
						// names the client.
						var alarmServerClient = new RALROVO.AlarmServer.ServerAccess.AlarmServerClient("AlarmServerAccess", new Uri(identity.Uri), true);
						RALROVO.Core.Access.Client.ServerCredentials credentials = new RALROVO.Core.Access.Client.ServerCredentials { Name = identity.Name, Password = identity.Password.Text, PasswordEncoding = PasswordEncoding.PlainText };
						((RALROVO.Core.Access.Client.GenericServerClient)alarmServerClient).Credentials = credentials;
						alarmServerConfigurationDownloadWorker = new AlarmServerConfigurationDownloadWorker(alarmServerClient);
						// The domain worker is filtered out when it is null, so the group has one
						// or two members. Example: with only the alarm server checked, the group
						// holds just the alarm server worker.
						var progressDialog = new ProgressDialogV2(new GroupWorkItem(new IWorkItem[] { alarmServerConfigurationDownloadWorker, domainServerConfigurationDownloadWorker }.Where(workItem => workItem != null)));
						progressDialog.Owner = System.Windows.Application.Current.Windows[0];
						progressDialog.Width = 300.0;
						// The progress dialog closes by itself when all work items are done.
						progressDialog.CloseWhenFinished = true;
						// Data is replaced only when the run ends with dialog result true.
						// Otherwise the editor and wrappers keep what they had before.
						if (progressDialog.ShowDialog() == true && progressDialog.DialogResult.HasValue && progressDialog.DialogResult.Value == true)
						{
							// Domain data is cleared first, so a domain server that was not
							// checked or that failed leaves no domain data instead of stale data
							// from before.
							view_AlarmServerEditor.DomainServerConfiguration.UnsetDomainServerConfiguration();

							alarmServerEditorConfiguration.DomainServerConfiguration = null;
							// ParsedData is used only when the domain worker reports no Error.
							if (domainServerConfigurationDownloadWorker != null && domainServerConfigurationDownloadWorker.Error == null)
							{
								alarmServerEditorConfiguration.DomainServerConfiguration = domainServerConfigurationDownloadWorker.ParsedData;
								view_AlarmServerEditor.DomainServerConfiguration.SetDomainServerConfiguration(alarmServerEditorConfiguration.DomainServerConfiguration);
							}

							// The core configuration gets its identity before it is filled from
							// the downloaded Data, so the identity travels with it.
							var core_AlarmServerConfiguration = new RALROVO.AlarmServer.DataModel.Core.AlarmServerConfiguration();
							core_AlarmServerConfiguration.AlarmServerIdentity = identity;
							core_AlarmServerConfiguration.UpdateFromAlarmServerConfiguration(alarmServerConfigurationDownloadWorker.Data);

							// One updater bound to the alarm server identity is shared by the new
							// configuration and the new History below.
							alarmServerEditorConfiguration.AlarmPointsRecordUpdater = new RALROVO.AlarmServer.DataModel.Data.AlarmPointsUpdater(core_AlarmServerConfiguration.AlarmServerIdentity);

							alarmServerEditorConfiguration.AlarmServerConfiguration = new Data.AlarmServerConfiguration(core_AlarmServerConfiguration, alarmServerEditorConfiguration.AlarmPointsRecordUpdater);
							// Every downloaded alarm point is activated once the configuration
							// holding it exists.
							foreach (RALROVO.AlarmServer.DataModel.Data.AlarmPoint item in alarmServerEditorConfiguration.AlarmServerConfiguration.AlarmPoints)
							{
								(item as RALROVO.AlarmServer.DataModel.Data.AlarmPoint).Activate();
							}

							// History is built on the configuration just created and on the same
							// updater, so it must come after both.
							alarmServerEditorConfiguration.History = new Data.History(alarmServerEditorConfiguration.AlarmServerConfiguration, alarmServerEditorConfiguration.AlarmPointsRecordUpdater);

							view_AlarmServerEditor.AlarmServerConfiguration.SetAlarmServerConfiguration(alarmServerEditorConfiguration.AlarmServerConfiguration);
							view_AlarmServerEditor.History.SetHistory(alarmServerEditorConfiguration.History);
							// DataLoaded is set only on this successful path, which enables Save,
							// SaveAs and Upload.
							view_AlarmServerEditor.DataLoaded = true;
						}
					}

					// The title is empty when the editor has no alarm server configuration.
					// Otherwise it lists the addresses chosen in this dialog, even when the
					// download did not succeed and an older configuration is shown.
					if (view_AlarmServerEditor.m_AlarmServerEditor.AlarmServerConfiguration == null)
					{
						view_AlarmServerEditor.Title = string.Empty;
					}
					else
					{
						// Example: domain address A and alarm address B give "A, B"; only B gives
						// "B"; only A gives "A".
						string serverIdentity = string.Empty;
						if (domainServerIdentity != null)
						{
							serverIdentity += domainServerIdentity.Address;
						}
						if (domainServerIdentity != null && alarmServerIdentity != null)
						{
							serverIdentity += ", ";
						}
						if (alarmServerIdentity != null)
						{
							serverIdentity += alarmServerIdentity.Address;
						}
						view_AlarmServerEditor.Title = serverIdentity;
					}
				}
			}
		}

		#endregion Download

		#region Upload

		/// <summary>
		/// Sends the current alarm server configuration to a server chosen from a connection
		/// profile.
		/// </summary>
		private class UploadCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Upload;
				}
			}

			public UploadCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			/// <summary>
			/// Needs loaded data, because the configuration to send comes from the editor.
			/// </summary>
			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor.DataLoaded == false)
				{
					e.CanExecute = false;
				}
				else
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				// Only the alarm server key is offered, and no second key list is given.
				var selectConnectionProfileDialog = new RALROVO.Dialogs.Wpf.ConnectionDialog(new string[] { "AlarmServer" }, null);
				selectConnectionProfileDialog.ConnectionProfilesService = new RALROVO.Dialogs.Wpf.FileConnectionProfilesService();
				selectConnectionProfileDialog.Owner = System.Windows.Application.Current.Windows[0];
				selectConnectionProfileDialog.Title = Resources.AlarmServerEditor.UploadTitle;
				if (selectConnectionProfileDialog.ShowDialog() == true)
				{
					// The alarm server identity is read without checking IsServerIdentityChecked,
					// unlike in Download.
					var alarmServerIdentity = selectConnectionProfileDialog.SelectedConnectionProfile.GetServerIdentity("AlarmServer");

					var alarmServerEditorConfiguration = view_AlarmServerEditor.m_AlarmServerEditor;
					// The client and credentials are built in the same way as in Download, with
					// the password in PlainText for both.
					var identity = new RALROVO.Core.Access.Server.ServerIdentity(alarmServerIdentity.Address, alarmServerIdentity.UserName, new RALROVO.Core.Access.Server.PasswordEntry(RALROVO.Core.Access.Server.PasswordEncoding.PlainText, alarmServerIdentity.Password));
					var alarmServerClient = new RALROVO.AlarmServer.ServerAccess.AlarmServerClient("AlarmServerAccess", new Uri(identity.Uri), true);
					RALROVO.Core.Access.Client.ServerCredentials credentials = new RALROVO.Core.Access.Client.ServerCredentials { Name = identity.Name, Password = identity.Password.Text, PasswordEncoding = PasswordEncoding.PlainText };
					((RALROVO.Core.Access.Client.GenericServerClient)alarmServerClient).Credentials = credentials;
					// The configuration to send is converted once, when the command runs. Edits
					// made while the progress dialog is open are not included.
					var updateWorker = new AlarmServerConfigurationUploadWorker(alarmServerClient, alarmServerEditorConfiguration.GetAlarmServerEditorConfiguration().AlarmServerConfiguration.GetAlarmServerConfiguration());
					var progressDialog = new ProgressDialogV2(new GroupWorkItem(new IWorkItem[] { updateWorker }));
					progressDialog.Owner = System.Windows.Application.Current.Windows[0];
					progressDialog.Width = 300;
					progressDialog.CloseWhenFinished = true;
					// The dialog result is not used; uploading changes nothing in this view model.
					progressDialog.ShowDialog();
				}
			}
		}

		#endregion Upload

		#region StartRefresh

		/// <summary>
		/// Enabled only when the configuration is not active and has its server identity filled, so
		/// Start and Stop are never both enabled.
		/// </summary>
		private class StartRefreshCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.StartRefresh;
				}
			}

			public StartRefreshCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (!view_AlarmServerEditor.AlarmServerConfiguration.IsActive && view_AlarmServerEditor.AlarmServerConfiguration.IsServerIdentityFilled())
				{
					e.CanExecute = true;
				}
				else
				{
					e.CanExecute = false;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				// Starts updates on the view-side configuration; the argument is passed as it
				// stands.
				view_AlarmServerEditor.AlarmServerConfiguration.StartUpdate(false);
			}
		}

		#endregion StartRefresh

		#region StopRefresh

		/// <summary>
		/// Enabled only while the configuration is active, the reverse of StartRefresh.
		/// </summary>
		private class StopRefreshCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.StopRefresh;
				}
			}

			public StopRefreshCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor.AlarmServerConfiguration.IsActive)
				{
					e.CanExecute = true;
				}
				else
				{
					e.CanExecute = false;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				// Stopping clears IsActive as the configuration reports it, which re-enables
				// StartRefresh.
				view_AlarmServerEditor.AlarmServerConfiguration.StopUpdate();
			}
		}

		#endregion StopRefresh

		#region GetHistory

		/// <summary>
		/// Lets the user ask for the alarm history of the selected points and adds the query to
		/// History.
		/// </summary>
		private class GetHistoryCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.GetHistory;
				}
			}

			public GetHistoryCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			/// <summary>
			/// Enabled as soon as one selected item yields a point. An alarm point or a tree item
			/// counts at once; a folder, tree or trees root counts only if the recursive helpers
			/// find at least one point in it. Example: a selection of just one empty folder leaves
			/// the command disabled.
			/// </summary>
			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				e.CanExecute = false;

				// The helper lists are rebuilt on every query, and the loop stops at the first
				// match.
				foreach (var selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint || selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
					{
						e.CanExecute = true;
						return;
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder)
					{
						if (view_AlarmServerEditor.GetAlarmPointsFromAlarmTreeFolder(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder).Count > 0)
						{
							e.CanExecute = true;
							return;
						}
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTree)
					{
						if (view_AlarmServerEditor.GetAlarmPointsFromAlarmTree(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTree).Count > 0)
						{
							e.CanExecute = true;
							return;
						}
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreesRoot)
					{
						if (view_AlarmServerEditor.GetAlarmPointsFromAlarmTreesRoot(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreesRoot).Count > 0)
						{
							e.CanExecute = true;
							return;
						}
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				var getHistoryDialog = new GetHistoryDialog();
				getHistoryDialog.Owner = System.Windows.Application.Current.Windows[0];
				// The dialog opens with the last hour as the preset period.
				getHistoryDialog.SelectedTimePeriod = TimePeriod.LastHour;
				// The dialog starts with the point packages built from the whole selection by
				// AlarmTreeHelpers.
				getHistoryDialog.SelectedAlarmPointPackages = AlarmTreeHelpers.GetAlarmPointPackages(view_AlarmServerEditor.SelectedItems);
				if (getHistoryDialog.ShowDialog() == true)
				{
					// The query uses the packages and period as they are when the dialog closes,
					// named after the selection via AlarmTreeHelpers.GetName.
					view_AlarmServerEditor.History.AddHistoryQuery(AlarmTreeHelpers.GetName(view_AlarmServerEditor.SelectedItems), getHistoryDialog.SelectedAlarmPointPackages, getHistoryDialog.SelectedTimePeriod, getHistoryDialog.DateTimeFrom, getHistoryDialog.DateTimeTo);
				}
			}

			/// <summary>
			/// Removes repeated Ids in place, walking from the end so RemoveAt does not shift the
			/// items still to visit. The last occurrence of each Id is kept. Example: Ids [a, b, a]
			/// become [b, a]. Contains on a list makes the cost grow with the square of the count.
			/// </summary>
			private static void RemoveDuplicateAlarmPoints(List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> alarmPoints)
			{
				var tag = new List<String>();
				for (int i = alarmPoints.Count - 1; i >= 0; i--)
				{
					if (tag.Contains(alarmPoints[i].Id))
					{
						alarmPoints.RemoveAt(i);
					}
					else
					{
						tag.Add(alarmPoints[i].Id);
					}
				}
			}

			/// <summary>
			/// Appends the points for each selected item by its kind, following the same recursion
			/// rules as GetHistory's OnCanExecute. No duplicates are removed, so a point reached
			/// through two selected folders appears twice. Items of other kinds add nothing.
			/// </summary>
			private static void GetAlarmPoints(AlarmServerEditor view_AlarmServerEditor, List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> alarmPoints)
			{
				foreach (var selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
					{
						alarmPoints.Add(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmPoint);
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
					{
						alarmPoints.Add((selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem).AlarmPoint);
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder)
					{
						foreach (var alarmPoint in view_AlarmServerEditor.GetAlarmPointsFromAlarmTreeFolder(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder))
						{
							alarmPoints.Add(alarmPoint);
						}
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTree)
					{
						foreach (var alarmPoint in view_AlarmServerEditor.GetAlarmPointsFromAlarmTree(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTree))
						{
							alarmPoints.Add(alarmPoint);
						}
					}
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreesRoot)
					{
						foreach (var alarmPoint in view_AlarmServerEditor.GetAlarmPointsFromAlarmTreesRoot(selectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreesRoot))
						{
							alarmPoints.Add(alarmPoint);
						}
					}
				}
			}
		}

		#endregion GetHistory

		#region SetAlarmActive

		/// <summary>
		/// Sets the focused alarm point to State.Active. Like the other SetAlarm commands, it is
		/// enabled only when SelectedItem is an alarm point or a tree item.
		/// </summary>
		private class SetAlarmActiveCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SetAlarmActive;
				}
			}

			public SetAlarmActiveCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;
				// Only SelectedItem is checked, not SelectedItems. With several items selected,
				// the focused one alone decides.
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					e.CanExecute = true;
					return;
				}
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					e.CanExecute = true;
					return;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor != null)
				{
					// GetSelectedAlarmPoints gives at most one point, so only the focused point
					// changes even in a multi-selection.
					view_AlarmServerEditor.SetAlarmPointsState(view_AlarmServerEditor.GetSelectedAlarmPoints(), State.Active);
				}
			}
		}

		#endregion SetAlarmActive

		#region SetAlarmActiveAcknowledged

		/// <summary>
		/// Same rules as SetAlarmActive; the state set is Active and Acknowledged together.
		/// </summary>
		private class SetAlarmActiveAcknowledgedCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SetAlarmActiveAcknowledged;
				}
			}

			public SetAlarmActiveAcknowledgedCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					e.CanExecute = true;
					return;
				}
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					e.CanExecute = true;
					return;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor != null)
				{
					// The state values are combined as flags, so one call sets both.
					view_AlarmServerEditor.SetAlarmPointsState(view_AlarmServerEditor.GetSelectedAlarmPoints(), State.Active | State.Acknowledged);
				}
			}
		}

		#endregion SetAlarmActiveAcknowledged

		#region SetAlarmActiveAcknowledgedMemory

		/// <summary>
		/// Same rules as SetAlarmActive; the state combines Active, Acknowledged and Memory.
		/// </summary>
		private class SetAlarmActiveAcknowledgedMemoryCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SetAlarmActiveAcknowledgedMemory;
				}
			}

			public SetAlarmActiveAcknowledgedMemoryCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					e.CanExecute = true;
					return;
				}
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					e.CanExecute = true;
					return;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor != null)
				{
					// All three flags are set in one call to the data-layer configuration.
					view_AlarmServerEditor.SetAlarmPointsState(view_AlarmServerEditor.GetSelectedAlarmPoints(), State.Active | State.Acknowledged | State.Memory);
				}
			}
		}

		#endregion SetAlarmActiveAcknowledgedMemory

		#region SetAlarmMemory

		/// <summary>
		/// Same rules as SetAlarmActive; the state is Memory alone.
		/// </summary>
		private class SetAlarmMemoryCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SetAlarmMemory;
				}
			}

			public SetAlarmMemoryCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					e.CanExecute = true;
					return;
				}
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					e.CanExecute = true;
					return;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor != null)
				{
					// Memory is passed without Active, so the point is given only that flag.
					view_AlarmServerEditor.SetAlarmPointsState(view_AlarmServerEditor.GetSelectedAlarmPoints(), State.Memory);
				}
			}
		}

		#endregion SetAlarmMemory

		#region SetAlarmOk

		/// <summary>
		/// Same rules as SetAlarmActive, but the state passed is State.None.
		/// </summary>
		private class SetAlarmOkCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SetAlarmOk;
				}
			}

			public SetAlarmOkCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					e.CanExecute = true;
					return;
				}
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					e.CanExecute = true;
					return;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;
				if (view_AlarmServerEditor != null)
				{
					// State.None carries no flags, so all state flags of the point are cleared.
					view_AlarmServerEditor.SetAlarmPointsState(view_AlarmServerEditor.GetSelectedAlarmPoints(), State.None);
				}
			}
		}

		#endregion SetAlarmOk

		#region Properties

		/// <summary>
		/// Opens a properties dialog for one selected item: the alarm point dialog for points and
		/// tree items, and the tree item dialog for other tree nodes.
		/// </summary>
		private class PropertiesCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Properties;
				}
			}

			public PropertiesCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;
				RALROVO.AlarmServer.DataModel.Data.AlarmPoint alarmPoint = view_AlarmServerEditor.SelectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmPoint;
				e.CanExecute = false;
				// Enabled for exactly one selected non-root tree node, or for exactly one selected
				// alarm point.
				if (treeDataModel != null && view_AlarmServerEditor.SelectedItems.Count == 1 && treeDataModel.IsRoot == false)
				{
					e.CanExecute = true;
				}
				if (alarmPoint != null && view_AlarmServerEditor.SelectedItems.Count == 1)
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.AlarmServer.DataModel.Data.AlarmPoint alarmPoint = null;
				alarmPoint = view_AlarmServerEditor.SelectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmPoint;
				// A tree item is resolved to its alarm point first, so it gets the alarm point
				// dialog and never reaches the tree item branch.
				if (alarmPoint == null)
				{
					if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
					{
						alarmPoint = (view_AlarmServerEditor.SelectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem).AlarmPoint;
					}
				}
				if (alarmPoint != null)
				{
					var propertiesDialog = new AlarmPointPropertiesDialog(alarmPoint, false);
					propertiesDialog.Owner = System.Windows.Application.Current.Windows[0];
					propertiesDialog.ShowDialog();
				}
				else
				{
					if (view_AlarmServerEditor.SelectedItem is RALROVO.DataModel.TreeDataModel)
					{
						// Users and groups come from the domain server wrapper, so the choices
						// reflect the domain data last downloaded or loaded. The permission list
						// is the full set of prototypes.
						var propertiesDialog = new TreeItemPropertiesDialog(view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel, view_AlarmServerEditor.DomainServerConfiguration.Users, view_AlarmServerEditor.DomainServerConfiguration.Groups, RALROVO.AlarmServer.Shared.Data.Rights.AlarmPointPermissionItem.AllAvailablePermissionItemPrototypes, false);
						propertiesDialog.Owner = System.Windows.Application.Current.Windows[0];
						propertiesDialog.ShowDialog();
					}
				}
			}
		}

		#endregion Properties

		#region BlockAlarm

		/// <summary>
		/// Writes block settings for one tree node as metadata into the configuration.
		/// </summary>
		private class BlockAlarmCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.BlockAlarm;
				}
			}

			public BlockAlarmCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;
				RALROVO.AlarmServer.DataModel.Data.AlarmPoint alarmPoint = view_AlarmServerEditor.SelectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmPoint;

				e.CanExecute = false;
				// Enabled for exactly one selected node that is not the root, not a tree and not a
				// leaf.
				if (treeDataModel != null && view_AlarmServerEditor.SelectedItems.Count == 1 && treeDataModel.IsRoot == false && treeDataModel.IsTree == false && treeDataModel.IsLeaf == false)
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				if (view_AlarmServerEditor.SelectedItem is RALROVO.DataModel.TreeDataModel)
				{
					var getBlockAlarmDialog = new BlockAlarmDialog();
					// Both ends of the period start at the current UTC time; the user sets the
					// real range in the dialog.
					getBlockAlarmDialog.DateTimeFrom = DateTime.UtcNow;
					getBlockAlarmDialog.DateTimeTo = DateTime.UtcNow;
					getBlockAlarmDialog.Owner = System.Windows.Application.Current.Windows[0];
					if (getBlockAlarmDialog.ShowDialog() == true)
					{
						string tag, id;
						// The helper fills id and tag from the selected node; note that the out
						// arguments come in the order id, then tag.
						AlarmTreeHelpers.GetTreeIdAndPath(view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel, out id, out tag);
						var metadata = new List<MetadataItem>();
						// The block flag is stored as "1" or "0". The times use
						// DateTime.ToString(), so their text follows the current culture's format.
						metadata.Add(new MetadataItem("msg.blockAlarm.block", (getBlockAlarmDialog.BlockAlarm ? "1" : "0")));
						metadata.Add(new MetadataItem("msg.blockAlarm.from", getBlockAlarmDialog.DateTimeFrom.ToString()));
						metadata.Add(new MetadataItem("msg.blockAlarm.to", getBlockAlarmDialog.DateTimeTo.ToString()));
						// The three metadata items are written together for the node given by id
						// and tag.
						view_AlarmServerEditor.AlarmServerConfiguration.SetMetadata(id, tag, metadata);
					}
				}
			}
		}

		#endregion BlockAlarm

		#region DomainServerConnectionSettings

		/// <summary>
		/// Edits the domain server connection stored in the editor's alarm server configuration.
		/// Enabled only when the root node is selected.
		/// </summary>
		private class DomainServerConnectionSettingsCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.DomainServerConnectionSettings;
				}
			}

			public DomainServerConnectionSettingsCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				e.CanExecute = false;
				if (treeDataModel != null && treeDataModel.IsRoot == true)
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				// The download dialog is reused only as an entry form; nothing is downloaded here.
				var connectionSettingsDialog = new DownloadDialog();
				connectionSettingsDialog.Owner = System.Windows.Application.Current.Windows[0];
				connectionSettingsDialog.Title = Resources.AlarmServerEditor.DomainServerConnectionSettings;
				connectionSettingsDialog.AlarmServer_Hide = true;
				connectionSettingsDialog.SCADAServer_Hide = true;
				connectionSettingsDialog.DomainServer_ShowOptionalCheckbox = false;
				// Each field is filled in only when a value exists, so the dialog keeps its own
				// defaults for missing parts; a new configuration has no identity yet.
				var domainServerIdentity = view_AlarmServerEditor.m_AlarmServerEditor.AlarmServerConfiguration.DomainServerIdentity;
				if (domainServerIdentity != null && domainServerIdentity.Uri != null)
				{
					connectionSettingsDialog.DomainServer_Address = domainServerIdentity.Uri;
				}
				if (domainServerIdentity != null && domainServerIdentity.Name != null)
				{
					connectionSettingsDialog.DomainServer_UserName = domainServerIdentity.Name;
				}
				if (domainServerIdentity != null && domainServerIdentity.Password.Text != null)
				{
					connectionSettingsDialog.DomainServer_Password = domainServerIdentity.Password.Text;
				}

				// On Cancel the stored identity stays as it was.
				if (connectionSettingsDialog.ShowDialog() == true)
				{
					// The new identity is stored with encoding PlainText, in the same way as identities
					// built during download and upload.
					view_AlarmServerEditor.SetDomainServerIdentity(connectionSettingsDialog.DomainServer_Address, connectionSettingsDialog.DomainServer_UserName, connectionSettingsDialog.DomainServer_Password);
				}
			}
		}

		#endregion DomainServerConnectionSettings

		#region Cut

		/// <summary>
		/// Copies the copyable selected items to the clipboard, then detaches the selected non-root
		/// tree nodes from their parents.
		/// </summary>
		private class CutCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Cut;
				}
			}

			public CutCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;

				// Enabled when at least one selected item supports copy and CanCopy returns true.
				foreach (var selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					if (selectedItem is RALROVO.DataModel.ICopyPaste)
					{
						if ((selectedItem as RALROVO.DataModel.ICopyPaste).CanCopy() == true)
						{
							e.CanExecute = true;
							break;
						}
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				// Clear clipboard for copy & paste between applications
				System.Windows.Clipboard.Clear();

				// Set copy items as XML to clipboard
				var copyItems = new List<RALROVO.Core.Persistence.Serialization.IRalrovoSerializable>();
				// Items that are not ICopyPaste, or whose CanCopy is false, are skipped; the rest
				// go to the clipboard.
				foreach (var selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					if (selectedItem is RALROVO.DataModel.ICopyPaste)
					{
						if ((selectedItem as RALROVO.DataModel.ICopyPaste).CanCopy() == true)
						{
							copyItems.Add((selectedItem as RALROVO.DataModel.ICopyPaste).Copy());
						}
					}
				}
				if (copyItems.Count > 0)
				{
					// "copy-data" is the clipboard format that Paste looks for. The value is the
					// XML string made by CopyHelper.
					System.Windows.Clipboard.SetData("copy-data", CopyHelper.ToXml(copyItems));
				}

				// Delete selected items
				var selectedItems = new RALROVO.DataModel.DataModelBase[view_AlarmServerEditor.SelectedItems.Count];
				// Removal runs over a snapshot array, so changes to SelectedItems caused by
				// RemoveChild cannot break the loop.
				view_AlarmServerEditor.SelectedItems.CopyTo(selectedItems, 0);
				foreach (var selectedItem in selectedItems)
				{
					var treeDataModel = selectedItem as RALROVO.DataModel.TreeDataModel;
					// Root nodes and nodes without a parent stay in place. Selected items that are
					// not tree nodes are copied but not removed.
					if (treeDataModel != null && treeDataModel.IsRoot == false)
					{
						if (treeDataModel.ParentNode != null)
						{
							treeDataModel.ParentNode.RemoveChild(treeDataModel);
						}
					}
				}
			}
		}

		#endregion Cut

		#region Copy

		/// <summary>
		/// Same as Cut without removing anything.
		/// </summary>
		private class CopyCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Copy;
				}
			}

			public CopyCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;

				// The loop variable is typed DataModelBase, the element type of SelectedItems.
				foreach (DataModelBase selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					if (selectedItem is RALROVO.DataModel.ICopyPaste)
					{
						if ((selectedItem as RALROVO.DataModel.ICopyPaste).CanCopy() == true)
						{
							e.CanExecute = true;
							break;
						}
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				// Clear clipboard for copy & paste between applications
				System.Windows.Clipboard.Clear();

				// Set copy items as XML to clipboard
				var copyItems = new List<RALROVO.Core.Persistence.Serialization.IRalrovoSerializable>();
				foreach (DataModelBase selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					if (selectedItem is RALROVO.DataModel.ICopyPaste)
					{
						if ((selectedItem as RALROVO.DataModel.ICopyPaste).CanCopy() == true)
						{
							copyItems.Add((selectedItem as RALROVO.DataModel.ICopyPaste).Copy());
						}
					}
				}
				// The clipboard was already cleared above, so a selection with nothing copyable
				// leaves it empty.
				if (copyItems.Count > 0)
				{
					System.Windows.Clipboard.SetData("copy-data", CopyHelper.ToXml(copyItems));
				}
			}
		}

		#endregion Copy

		#region Paste

		/// <summary>
		/// Pastes the clipboard items into the one selected item that accepts them.
		/// </summary>
		private class PasteCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Paste;
				}
			}

			public PasteCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.ICopyPaste pasteItem = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.ICopyPaste;

				e.CanExecute = false;

				// Needs exactly one selected ICopyPaste item, data under "copy-data", and at least
				// one parsed item that the target accepts. The XML is parsed again on every query.
				if (pasteItem != null && view_AlarmServerEditor.SelectedItems.Count == 1 && System.Windows.Clipboard.GetData("copy-data") != null)
				{
					// The data is cast to string because Cut and Copy store it as the XML string.
					foreach (var item in CopyHelper.FromXml((string)System.Windows.Clipboard.GetData("copy-data")))
					{
						if (pasteItem.CanPaste(item) == true)
						{
							e.CanExecute = true;
							break;
						}
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				// OnExecute does not check the selection count again; it relies on the single-item
				// rule in OnCanExecute.
				var pasteItem = (target as AlarmServerEditor).SelectedItem as RALROVO.DataModel.ICopyPaste;

				if (pasteItem != null && System.Windows.Clipboard.GetData("copy-data") != null)
				{
					// Each item is pasted only if CanPaste accepts it, so mixed clipboard contents
					// are pasted partly and the rest is dropped.
					foreach (var item in CopyHelper.FromXml((string)System.Windows.Clipboard.GetData("copy-data")))
					{
						if (pasteItem.CanPaste(item) == true)
						{
							pasteItem.Paste(item);
						}
					}
				}
			}
		}

		#endregion Paste

		#region Undo

		/// <summary>
		/// Enabled and carried out entirely by the view-side configuration's undo support.
		/// </summary>
		private class UndoCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Undo;
				}
			}

			public UndoCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				// CanUndo is asked on the wrapper, which exists from construction, even before any
				// data is loaded.
				e.CanExecute = view_AlarmServerEditor.AlarmServerConfiguration.CanUndo();
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				view_AlarmServerEditor.AlarmServerConfiguration.Undo();
			}
		}

		#endregion Undo

		#region Redo

		/// <summary>
		/// Mirrors Undo through CanRedo and Redo on the same configuration.
		/// </summary>
		private class RedoCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Redo;
				}
			}

			public RedoCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = view_AlarmServerEditor.AlarmServerConfiguration.CanRedo();
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				view_AlarmServerEditor.AlarmServerConfiguration.Redo();
			}
		}

		#endregion Redo

		#region NewFolder

		/// <summary>
		/// Adds a new folder under the selected folder or tree.
		/// </summary>
		private class NewFolderCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.NewFolder;
				}
			}

			public NewFolderCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				e.CanExecute = false;

				// Enabled for exactly one selected node that is a folder or a tree.
				if (treeDataModel != null && view_AlarmServerEditor.SelectedItems.Count == 1)
				{
					if (treeDataModel.IsFolder == true || treeDataModel.IsTree == true)
					{
						e.CanExecute = true;
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				var propertiesDialog = new NewFolderDialog();
				propertiesDialog.Owner = System.Windows.Application.Current.Windows[0];
				if (propertiesDialog.ShowDialog() == true)
				{
					// The configuration creates the folder from the entered name first; the folder
					// is then attached as a child of the selected node.
					treeDataModel.AddChild(view_AlarmServerEditor.AlarmServerConfiguration.AddAlarmTreeFolder(propertiesDialog.FolderName));
				}
			}
		}

		#endregion NewFolder

		#region NewAlarmPoint

		/// <summary>
		/// Creates a new alarm point in the configuration and, when the selection is a tree node,
		/// places a tree item for it there.
		/// </summary>
		private class NewAlarmPointCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.NewAlarmPoint;
				}
			}

			public NewAlarmPointCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			/// <summary>
			/// Enabled for exactly one selected folder, or when the focused item is an alarm point,
			/// whatever the selection count.
			/// </summary>
			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				e.CanExecute = false;

				if (treeDataModel != null && view_AlarmServerEditor.SelectedItems.Count == 1)
				{
					if (treeDataModel.IsFolder == true)
					{
						e.CanExecute = true;
					}
				}
				if (view_AlarmServerEditor.SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				// This is null when the focused item is not a tree node; the point is then created
				// in the configuration without a tree item.
				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				var propertiesDialog = new NewAlarmPointDialog();
				propertiesDialog.Owner = System.Windows.Application.Current.Windows[0];

				if (propertiesDialog.ShowDialog() == true)
				{
					var alarmPoint = view_AlarmServerEditor.AlarmServerConfiguration.AddAlarmPoint(propertiesDialog.AlarmPointId, propertiesDialog.AlarmPointName);
					// A null result means an alarm point with that Id already exists. The existing
					// point is looked up to show its Id and path, and nothing is added.
					if (alarmPoint == null)
					{
						var existingAlarmPoint = view_AlarmServerEditor.AlarmServerConfiguration.GetAlarmPoint(propertiesDialog.AlarmPointId);

						RALROVO.Controls.Wpf.MessageBox.Show(string.Format(Resources.AlarmServerEditor.AlarmPointWithIdAlreadyExistAt, existingAlarmPoint.Id, existingAlarmPoint.Path), Resources.AlarmServerEditor.CannotCreateNewAlarmPoint);
						return;
					}

					if (treeDataModel != null)
					{
						// The tree item wraps the new point and is added under the selected node.
						var alarmTreeItem = new RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem(alarmPoint);
						treeDataModel.AddChild(alarmTreeItem);
					}
				}
			}
		}

		#endregion NewAlarmPoint

		#region InsertAlarmPoints

		/// <summary>
		/// Places tree items for existing alarm points under the one selected folder.
		/// </summary>
		private class InsertAlarmPointsCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.InsertAlarmPoints;
				}
			}

			public InsertAlarmPointsCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				e.CanExecute = false;

				if (treeDataModel != null && view_AlarmServerEditor.SelectedItems.Count == 1)
				{
					if (treeDataModel.IsFolder == true)
					{
						e.CanExecute = true;
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				// The dialog offers every alarm point of the configuration to choose from.
				var alarmPointSelectionDialog = new AlarmPointSelectionDialog(view_AlarmServerEditor.AlarmServerConfiguration.AlarmPoints);
				alarmPointSelectionDialog.Owner = System.Windows.Application.Current.Windows[0];
				if (alarmPointSelectionDialog.ShowDialog() == true)
				{
					// The additions are wrapped in one undo transaction when the node supports
					// undo, so they are grouped in the undo manager rather than recorded one by
					// one.
					if (treeDataModel.CheckIsUndoRedoPossible() == true)
					{
						treeDataModel.Context.UndoManager.PushTransaction();
					}

					// Each chosen point gets a new tree item, so the same point can be referenced
					// from several places in the trees.
					foreach (var alarmPoint in alarmPointSelectionDialog.SelectedAlarmPoints)
					{
						var alarmTreeItem = new RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem(alarmPoint);
						treeDataModel.AddChild(alarmTreeItem);
					}

					if (treeDataModel.CheckIsUndoRedoPossible() == true)
					{
						treeDataModel.Context.UndoManager.PopTransaction();
					}
				}
			}
		}

		#endregion InsertAlarmPoints

		#region NewAlarmTree

		/// <summary>
		/// Adds a new alarm tree under the root; enabled only while the root is selected.
		/// </summary>
		private class NewAlarmTreeCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.NewAlarmTree;
				}
			}

			public NewAlarmTreeCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				e.CanExecute = false;

				if (treeDataModel != null && treeDataModel.IsRoot == true)
				{
					e.CanExecute = true;
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				RALROVO.DataModel.TreeDataModel treeDataModel = view_AlarmServerEditor.SelectedItem as RALROVO.DataModel.TreeDataModel;

				var propertiesDialog = new NewAlarmTreeDialog();
				propertiesDialog.Owner = System.Windows.Application.Current.Windows[0];
				if (propertiesDialog.ShowDialog() == true)
				{
					// The configuration creates the tree from the entered Id, name and rights
					// flag; the tree is then attached under the root.
					treeDataModel.AddChild(view_AlarmServerEditor.AlarmServerConfiguration.AddAlarmTree(propertiesDialog.AlarmTreeId, propertiesDialog.AlarmTreeName, propertiesDialog.DefinesRights));
				}
			}
		}

		#endregion NewAlarmTree

		#region Remove

		/// <summary>
		/// Removes selected items after the user confirms in the remove dialog.
		/// </summary>
		private class RemoveCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.Remove;
				}
			}

			public RemoveCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				e.CanExecute = false;

				// Enabled when at least one selected item is an alarm point or a non-root tree
				// node.
				foreach (var selectedItem in view_AlarmServerEditor.SelectedItems)
				{
					var treeDataModel = selectedItem as RALROVO.DataModel.TreeDataModel;
					if (selectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
					{
						e.CanExecute = true;
						break;
					}
					if (treeDataModel != null && treeDataModel.IsRoot == false)
					{
						e.CanExecute = true;
						break;
					}
				}
			}

			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				var view_AlarmServerEditor = target as AlarmServerEditor;

				var removeDialog = new RemoveDialog();
				removeDialog.Owner = System.Windows.Application.Current.Windows[0];

				// The dialog gets the live selection collection, not a copy.
				removeDialog.SelectedItems = view_AlarmServerEditor.SelectedItems;
				// The first selected item decides the option. If it is an alarm point, removing
				// all occurrences is forced and locked; otherwise it defaults to on and the user
				// may turn it off. OnCanExecute has already made sure the selection is not empty.
				if (view_AlarmServerEditor.SelectedItems != null && view_AlarmServerEditor.SelectedItems[0] is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
				{
					removeDialog.RemoveAllOccurences = true;
					removeDialog.RemoveAllOccurencesEnabled = false;
				}
				else
				{
					removeDialog.RemoveAllOccurences = true;
					removeDialog.RemoveAllOccurencesEnabled = true;
				}

				if (removeDialog.ShowDialog() == true)
				{
					// The configuration removes the selection, honouring the option chosen in the
					// dialog.
					view_AlarmServerEditor.AlarmServerConfiguration.RemoveItems(view_AlarmServerEditor.SelectedItems, removeDialog.RemoveAllOccurences);
				}
			}
		}

		#endregion Remove

		#region SelectItem

		/// <summary>
		/// Asks the view to select a tree node passed as the command parameter.
		/// </summary>
		private class SelectItemCommand : RALROVO.DataModel.CommandModel
		{
			public override RoutedCommand Command
			{
				get
				{
					return RALROVO.AlarmServer.DataModel.Commands.SelectItem;
				}
			}

			public SelectItemCommand(ViewModelBase viewModelBaseTarget)
				: base(viewModelBaseTarget)
			{
			}

			public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				e.CanExecute = true;
			}

			/// <summary>
			/// DoSelectItem is set to the node and then straight back to null, and each set raises
			/// PropertyChanged. A listener has to act on the first change. A parameter that is not
			/// a TreeDataModel yields null twice.
			/// </summary>
			public override void OnExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, RALROVO.DataModel.ICommandable target)
			{
				(target as AlarmServerEditor).DoSelectItem = e.Parameter as RALROVO.DataModel.TreeDataModel;
				(target as AlarmServerEditor).DoSelectItem = null;
			}
		}

		#endregion SelectItem

		#endregion Command definitions

		/// <summary>
		/// Every command gets this view model as its target. The array lists all 28 commands, and a
		/// command left out of it is absent from Commands.
		/// </summary>
		private void InitializeCommands()
		{
			NewConfiguration = new NewConfigurationCommand(this);
			Open = new OpenCommand(this);
			Save = new SaveCommand(this);
			SaveAs = new SaveAsCommand(this);
			Download = new DownloadCommand(this);
			Upload = new UploadCommand(this);
			StartRefresh = new StartRefreshCommand(this);
			StopRefresh = new StopRefreshCommand(this);
			GetHistory = new GetHistoryCommand(this);
			SetAlarmActive = new SetAlarmActiveCommand(this);
			SetAlarmActiveAcknowledged = new SetAlarmActiveAcknowledgedCommand(this);
			SetAlarmActiveAcknowledgedMemory = new SetAlarmActiveAcknowledgedMemoryCommand(this);
			SetAlarmMemory = new SetAlarmMemoryCommand(this);
			SetAlarmOk = new SetAlarmOkCommand(this);
			Properties = new PropertiesCommand(this);
			BlockAlarm = new BlockAlarmCommand(this);
			DomainServerConnectionSettings = new DomainServerConnectionSettingsCommand(this);
			NewFolder = new NewFolderCommand(this);
			NewAlarmPoint = new NewAlarmPointCommand(this);
			InsertAlarmPoints = new InsertAlarmPointsCommand(this);
			Remove = new RemoveCommand(this);
			NewAlarmTree = new NewAlarmTreeCommand(this);
			Cut = new CutCommand(this);
			Copy = new CopyCommand(this);
			Paste = new PasteCommand(this);
			Undo = new UndoCommand(this);
			Redo = new RedoCommand(this);
			SelectItem = new SelectItemCommand(this);
			Commands = new RALROVO.DataModel.CommandModel[] { NewConfiguration, Open, Save, SaveAs, Download, Upload, StartRefresh, StopRefresh, GetHistory, SetAlarmActive, SetAlarmActiveAcknowledged, SetAlarmActiveAcknowledgedMemory, SetAlarmMemory, SetAlarmOk, Properties, BlockAlarm, DomainServerConnectionSettings, NewFolder, NewAlarmPoint, InsertAlarmPoints, Remove, NewAlarmTree, Cut, Copy, Paste, Undo, Redo, SelectItem };
		}

		#endregion Commands

		#region Properties

		/// <summary>
		/// The wrapper exists from construction, so OnCanExecute checks such as StartRefresh and
		/// Undo can call it before data is loaded. Commands rebind the same instance through
		/// SetAlarmServerConfiguration instead of replacing it.
		/// </summary>
		private AlarmServerConfiguration m_AlarmServerConfiguration = new AlarmServerConfiguration();

		public AlarmServerConfiguration AlarmServerConfiguration
		{
			get
			{
				return m_AlarmServerConfiguration;
			}
			private set
			{
				m_AlarmServerConfiguration = value;
				RaisePropertyChanged("AlarmServerConfiguration");
			}
		}

		/// <summary>
		/// Also a fixed instance that the commands rebind with SetDomainServerConfiguration or
		/// clear with UnsetDomainServerConfiguration.
		/// </summary>
		private DomainServerConfiguration m_DomainServerConfiguration = new DomainServerConfiguration();

		public DomainServerConfiguration DomainServerConfiguration
		{
			get
			{
				return m_DomainServerConfiguration;
			}
			private set
			{
				m_DomainServerConfiguration = value;
				RaisePropertyChanged("DomainServerConfiguration");
			}
		}

		/// <summary>
		/// Rebound through SetHistory by NewConfiguration, Open and a successful Download.
		/// </summary>
		private History m_History = new History();

		public History History
		{
			get
			{
				return m_History;
			}
			private set
			{
				m_History = value;
				RaisePropertyChanged("History");
			}
		}

		/// <summary>
		/// Null until Open, Save, SaveAs or Download sets it.
		/// </summary>
		private string m_Title;

		public string Title
		{
			get
			{
				return m_Title;
			}
			protected set
			{
				m_Title = value;
				RaisePropertyChanged("Title");
			}
		}

		/// <summary>
		/// False until NewConfiguration, Open or a successful Download sets it; Save, SaveAs and
		/// Upload stay disabled until then.
		/// </summary>
		private bool m_DataLoaded;

		public bool DataLoaded
		{
			get
			{
				return m_DataLoaded;
			}
			protected set
			{
				m_DataLoaded = value;
				RaisePropertyChanged("DataLoaded");
			}
		}

		/// <summary>
		/// The collection instance never changes, and there is no setter, so the view fills this
		/// same instance.
		/// </summary>
		private ObservableCollection<RALROVO.DataModel.DataModelBase> m_SelectedItems = new ObservableCollection<RALROVO.DataModel.DataModelBase>();

		/// <summary>
		/// The items selected in the view: tree nodes and alarm points of the data layer. The view
		/// fills it, and the commands act on it.
		/// </summary>
		public ObservableCollection<RALROVO.DataModel.DataModelBase> SelectedItems
		{
			get
			{
				return m_SelectedItems;
			}
		}

		private RALROVO.DataModel.DataModelBase m_SelectedItem;

		/// <summary>
		/// The item the view has focused, set by the view together with SelectedItems.
		/// </summary>
		public RALROVO.DataModel.DataModelBase SelectedItem
		{
			get
			{
				return m_SelectedItem;
			}
			set
			{
				m_SelectedItem = value;
				RaisePropertyChanged("SelectedItem");
			}
		}

		private RALROVO.DataModel.TreeDataModel m_DoSelectItem;

		public RALROVO.DataModel.TreeDataModel DoSelectItem
		{
			get
			{
				return m_DoSelectItem;
			}
			set
			{
				// Like every setter here, this raises PropertyChanged on each assignment, even
				// when the value does not change.
				m_DoSelectItem = value;
				RaisePropertyChanged("DoSelectItem");
			}
		}

		public RALROVO.Controls.Wpf.TreeListView.TreeListView TEST_TreeListView;

		#endregion Properties

		/// <summary>
		/// Commands exist from construction on. m_AlarmServerEditor stays null until
		/// NewConfiguration, Open or Download assigns it.
		/// </summary>
		public AlarmServerEditor()
		{
			InitializeCommands();
		}

		/// <summary>
		/// Writes a new identity with a PlainText password directly into the data-layer
		/// configuration. It needs m_AlarmServerEditor and its alarm server configuration to exist,
		/// and it does not call the view wrapper.
		/// </summary>
		public void SetDomainServerIdentity(string address, string userName, string password)
		{
			var domainServerIdentity = new RALROVO.Core.Access.Server.ServerIdentity(address, userName, new RALROVO.Core.Access.Server.PasswordEntry(RALROVO.Core.Access.Server.PasswordEncoding.PlainText, password));
			m_AlarmServerEditor.AlarmServerConfiguration.DomainServerIdentity = domainServerIdentity;
		}

		/// <summary>
		/// Looks only at SelectedItem, so the list holds at most one point. A tree item yields its
		/// alarm point; any other item yields an empty list.
		/// </summary>
		public IList<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> GetSelectedAlarmPoints()
		{
			var alarmPoints = new List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint>();
			if (SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
			{
				alarmPoints.Add((SelectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem).AlarmPoint);
			}
			if (SelectedItem is RALROVO.AlarmServer.DataModel.Data.AlarmPoint)
			{
				alarmPoints.Add(SelectedItem as RALROVO.AlarmServer.DataModel.Data.AlarmPoint);
			}
			return alarmPoints;
		}

		/// <summary>
		/// Forwards to the data-layer configuration, so m_AlarmServerEditor must already be set.
		/// </summary>
		public void SetAlarmPointsState(IList<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> alarmPoints, State state)
		{
			m_AlarmServerEditor.AlarmServerConfiguration.SetAlarmPointsState(alarmPoints, state);
		}

		/// <summary>
		/// Collects the points of each tree in Successors; other kinds of entries at this level are
		/// ignored. Duplicates from several trees are kept.
		/// </summary>
		public List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> GetAlarmPointsFromAlarmTreesRoot(RALROVO.AlarmServer.DataModel.Data.AlarmTreesRoot alarmTreesRoot)
		{
			var alarmPoints = new List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint>();
			foreach (RALROVO.DataModel.NodeDataModel successor in alarmTreesRoot.Successors)
			{
				if (successor is RALROVO.AlarmServer.DataModel.Data.AlarmTree)
				{
					foreach (var alarmPoint in GetAlarmPointsFromAlarmTree(successor as RALROVO.AlarmServer.DataModel.Data.AlarmTree))
					{
						alarmPoints.Add(alarmPoint);
					}
				}
			}
			return alarmPoints;
		}

		/// <summary>
		/// Folders in Successors are searched recursively, and tree items give their point
		/// directly, in the order of Successors.
		/// </summary>
		public List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> GetAlarmPointsFromAlarmTree(RALROVO.AlarmServer.DataModel.Data.AlarmTree alarmTree)
		{
			var alarmPoints = new List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint>();
			foreach (RALROVO.DataModel.NodeDataModel successor in alarmTree.Successors)
			{
				if (successor is RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder)
				{
					foreach (var alarmPoint in GetAlarmPointsFromAlarmTreeFolder(successor as RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder))
					{
						alarmPoints.Add(alarmPoint);
					}
				}
				if (successor is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					alarmPoints.Add((successor as RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem).AlarmPoint);
				}
			}
			return alarmPoints;
		}

		/// <summary>
		/// Recursive and depth-first. Example: a folder holding item P1, then a subfolder with P2,
		/// then item P3 gives [P1, P2, P3], assuming Successors lists them in that order. Nothing
		/// is deduplicated.
		/// </summary>
		public List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint> GetAlarmPointsFromAlarmTreeFolder(RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder alarmTreeFolder)
		{
			var alarmPoints = new List<RALROVO.AlarmServer.DataModel.Data.AlarmPoint>();
			foreach (RALROVO.DataModel.NodeDataModel successor in alarmTreeFolder.Successors)
			{
				if (successor is RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder)
				{
					foreach (var alarmPoint in GetAlarmPointsFromAlarmTreeFolder(successor as RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder))
					{
						alarmPoints.Add(alarmPoint);
					}
				}
				if (successor is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
				{
					alarmPoints.Add((successor as RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem).AlarmPoint);
				}
			}
			return alarmPoints;
		}
	}

	//#####################################################################################
}
