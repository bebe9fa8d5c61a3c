// Stand-in for the soft-PLC device runtime, the host that implements ISoftPLCDevice. It is no
// rebuilt runtime: it runs no engine cycles, it only lets the project's client and server run.
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.SoftPLC.DataAccess;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.Device
{
	/// <summary>
	/// A device whose variables live in an engine variables storage and whose file manager works
	/// on a folder it is given. Users and passwords come from its settings file, an appSettings
	/// file: "users" lists the names (comma separated), "password.NAME" holds each password and
	/// "project" the project name.
	/// </summary>
	public class SoftPLCDevice : ISoftPLCDevice
	{
		/// <summary>
		/// The runtime version reported at login; the client supports all requests from it.
		/// </summary>
		public static readonly RemoteVersion RUNTIME_VERSION = new RemoteVersion(0, 7, 0, 0);

		private DeviceConfiguration m_configuration;
		private DeviceDataStorage m_data_storage;
		private DeviceStatistics m_statistics;

		/// <summary>
		/// Reads the settings file and serves the storage's variables and the directory's files.
		/// </summary>
		public SoftPLCDevice(string settings_file, VariablesStorage variables, string directory)
		{
			m_statistics = new DeviceStatistics();
			m_configuration = new DeviceConfiguration(settings_file, directory);
			m_data_storage = new DeviceDataStorage(variables, m_statistics);
		}

		public ISoftPLCDeviceConfiguration SoftPLCDeviceConfiguration
		{
			get { return m_configuration; }
		}

		public ISoftPLCDataStorage SoftPLCDataStorage
		{
			get { return m_data_storage; }
		}

		public ISoftPLCStatistics SoftPLCStatistics
		{
			get { return m_statistics; }
		}
	}
}
