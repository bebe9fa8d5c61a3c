/*
 * Declares device configuration and control: login with a name and password or with a response and
 * challenge byte pair, licensing and project information, a readable and writable real-time clock,
 * starting and stopping the engine, file manager commands, and hardware priority updates for
 * chosen variables. Run returns an array of start errors. Stop reports completion through a
 * callback that receives the stopped configuration, and file commands take a cancel callback.
 */
using System;
using System.Threading.Tasks;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLC.DataAccess.Client;

namespace RALROVO.SoftPLC.DataAccess
{
	public interface ISoftPLCDeviceConfiguration
	{
		LoginResult						Login (LoginAlgorithm login_algorithm, string name, string password);
		Task<LoginResult>              	LoginAsync(LoginAlgorithm login_algorithm, string name, string password);
		LoginResult						Login (LoginAlgorithm reserved, byte[] response, byte[] challenge);

		LicenseInfo						LicensingInfo { get; }
		DateTime						RTC { get; set; }
		ProjectProperties				Properties { get; }
		RunStartError[]						Run (bool load_settings_from_disk, DeviceRunMode run_mode);
		void 							Stop (SoftPLCEngineStoppedDelegate device_stopped, bool save_data);
		DeviceRunMode					RunMode { get; }
		FileManagerCommandResult		ExecuteFileManagerCommand (FileManagerCommand command, CancelFileTransferDelegate cancel_file_transfer);
        void                            SetHwPriorityUpdate(Guid[] variableGuids, TimeSpan priorityUpdatePeriod);
	}

	#region Support delegates and structures
	public delegate void					SoftPLCEngineStoppedDelegate (ISoftPLCDeviceConfiguration configuration);
	public enum LoginAlgorithm
	{
		Normal							= 0,
		Simplified						= 1,
	}
	public enum AuthenticationType
	{
		Simple							= 0,
		SHA1							= 1,
	}
	#endregion
}
