/*
 * Describes the device's file layout: its separator character, device directory and configuration
 * file path.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public struct DeviceEnvironment
	{
		public char						DirectorySeparatorChar;
		public string					DeviceDirectory;
		public string					ConfigurationFile;
	}
}
