// Stand-in for the configuration side of the soft-PLC device runtime (ISoftPLCDeviceConfiguration);
// see SoftPLCDevice.
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Configuration;
using RALROVO.SoftPLC.DataAccess;
using RALROVO.SoftPLC.DataAccess.Client;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.Device
{
	/// <summary>
	/// Checks logins against the users of the settings, keeps the run mode and a clock of its own,
	/// and runs file manager commands with FileManagerCommand's helpers. It has no licence: its
	/// licence info always says not authorised.
	/// </summary>
	public class DeviceConfiguration : ISoftPLCDeviceConfiguration
	{
		private ConfigurationReader m_settings;
		private string m_directory;
		private ProjectProperties m_properties;
		private DeviceRunMode m_run_mode;
		private TimeSpan m_rtc_offset;
		private Guid[] m_hw_priority_variables;
		private TimeSpan m_hw_priority_update_period;

		public DeviceConfiguration(string settings_file, string directory)
		{
			m_settings = new ConfigurationReader(settings_file);
			m_directory = directory.EndsWith(Path.DirectorySeparatorChar) ? directory : directory + Path.DirectorySeparatorChar;
			m_properties.GUID = Guid.NewGuid();
			m_properties.SaveTime = File.GetLastWriteTime(settings_file);
			m_properties.DirectorySeparator = Path.DirectorySeparatorChar;
			m_properties.Name = m_settings["project"];
			m_properties.Location = settings_file;
			m_properties.LoadSaveLockFillJustOnRuntime = new object();
			m_run_mode = DeviceRunMode.Stopped;
		}

		/// <summary>
		/// The variables of the last HW priority update request, null before the first.
		/// </summary>
		public Guid[] HwPriorityVariables
		{
			get { return m_hw_priority_variables; }
		}

		/// <summary>
		/// The period of the last HW priority update request.
		/// </summary>
		public TimeSpan HwPriorityUpdatePeriod
		{
			get { return m_hw_priority_update_period; }
		}

		/// <summary>
		/// The users named in the settings.
		/// </summary>
		private string[] Users
		{
			get { return (m_settings["users"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries); }
		}

		/// <summary>
		/// Simplified login: the name and password as sent.
		/// </summary>
		public LoginResult Login(LoginAlgorithm login_algorithm, string name, string password)
		{
			bool success = Array.IndexOf(Users, name) >= 0 && m_settings["password." + name] == password;
			return new LoginResult(success, SoftPLCDevice.RUNTIME_VERSION);
		}

		public Task<LoginResult> LoginAsync(LoginAlgorithm login_algorithm, string name, string password)
		{
			return Task.FromResult(Login(login_algorithm, name, password));
		}

		/// <summary>
		/// Challenge login: the response carries no name, so it is checked against every user.
		/// </summary>
		public LoginResult Login(LoginAlgorithm reserved, byte[] response, byte[] challenge)
		{
			foreach (string user in Users)
			{
				byte[] correct_response = Authentication.GenerateResponse(user, m_settings["password." + user] ?? "", challenge, AuthenticationType.SHA1);
				if (Authentication.CheckChallenge(response, correct_response))
				{
					return new LoginResult(true, SoftPLCDevice.RUNTIME_VERSION);
				}
			}
			return new LoginResult(false, SoftPLCDevice.RUNTIME_VERSION);
		}

		public LicenseInfo LicensingInfo
		{
			get
			{
				LicenseInfo info = new LicenseInfo();
				info.Authorized = false;
				info.AuthorizationType = "None";
				info.LicenseNumber = "";
				info.Comment = "Device stand-in: not authorised";
				return info;
			}
		}

		public DateTime RTC
		{
			get { return DateTime.UtcNow + m_rtc_offset; }
			set { m_rtc_offset = value - DateTime.UtcNow; }
		}

		public ProjectProperties Properties
		{
			get { return m_properties; }
		}

		public RunStartError[] Run(bool load_settings_from_disk, DeviceRunMode run_mode)
		{
			m_run_mode = run_mode;
			return new RunStartError[0];
		}

		public void Stop(SoftPLCEngineStoppedDelegate device_stopped, bool save_data)
		{
			m_run_mode = DeviceRunMode.Stopped;
			if (device_stopped != null)
			{
				device_stopped(this);
			}
		}

		public DeviceRunMode RunMode
		{
			get { return m_run_mode; }
		}

		/// <summary>
		/// A received file is already saved while the request is read; its outcome is in the
		/// command's file operation.
		/// </summary>
		public FileManagerCommandResult ExecuteFileManagerCommand(FileManagerCommand command, CancelFileTransferDelegate cancel_file_transfer)
		{
			FileManagerCommandResult result = new FileManagerCommandResult(command.Command);
			switch (command.Command)
			{
				case FileManagerCommandType.GetLogicalDrives:
					result.LogicalDrives = new string[] { m_directory };
					break;
				case FileManagerCommandType.GetEnvironment:
					DeviceEnvironment environment;
					environment.DirectorySeparatorChar = Path.DirectorySeparatorChar;
					environment.DeviceDirectory = m_directory;
					environment.ConfigurationFile = m_properties.Location;
					result.DeviceEnvironment = environment;
					break;
				case FileManagerCommandType.GetDirectory:
					result.FileItems = FileManagerCommand.ScanFiles(command.CommandPath);
					break;
				case FileManagerCommandType.SendFile:
					result.FileOperationResult = FileOperationResult.CreateFileOperationResult(command.FileOperation.LastException);
					break;
				case FileManagerCommandType.GetFile:
					result.FileOperation = FileManagerCommand.PrepareFileToSend(command.FileOperation.FileName, command.FileOperation.LocalDirectory, command.FileOperation.RemoteDirectory, true);
					break;
				case FileManagerCommandType.DeleteFile:
					result.FileOperationResult = FileOperationResult.CreateFileOperationResult(FileManagerCommand.DeleteFile(command.FileOperation));
					break;
				case FileManagerCommandType.DirectoryOperation:
					result.FileOperationResult = FileOperationResult.CreateFileOperationResult(FileManagerCommand.DoDirectoryOperation(command.DirectoryOperation));
					break;
			}
			return result;
		}

		public void SetHwPriorityUpdate(Guid[] variableGuids, TimeSpan priorityUpdatePeriod)
		{
			m_hw_priority_variables = variableGuids;
			m_hw_priority_update_period = priorityUpdatePeriod;
		}
	}
}
