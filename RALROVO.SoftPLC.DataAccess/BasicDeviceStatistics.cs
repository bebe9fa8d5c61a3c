/*
 * Carries a device's basic runtime figures: last cycle duration, uptime and status.
 */
namespace RALROVO.SoftPLC.DataAccess
{
	public struct BasicDeviceStatistics
	{
		public double					LastCycleDuration;
		public double					UpTime;
		public DeviceStatus 			Status;
	}
}
