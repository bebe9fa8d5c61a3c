// Stand-in for the statistics of the soft-PLC device runtime (ISoftPLCStatistics); see SoftPLCDevice.
using System.Diagnostics;
using RALROVO.SoftPLC.DataAccess;

namespace RALROVO.SoftPLC.Device
{
	/// <summary>
	/// Up time since the device started and, as the cycle duration, how long the last data
	/// request took, both in seconds.
	/// </summary>
	public class DeviceStatistics : ISoftPLCStatistics
	{
		private Stopwatch m_up_time = Stopwatch.StartNew();
		private double m_last_cycle_duration;

		/// <summary>
		/// Counts one served data request that began at the given up time.
		/// </summary>
		internal void CountRequest(double started_at)
		{
			m_last_cycle_duration = m_up_time.Elapsed.TotalSeconds - started_at;
		}

		internal double UpTime
		{
			get { return m_up_time.Elapsed.TotalSeconds; }
		}

		public BasicDeviceStatistics BasicStatistics
		{
			get
			{
				BasicDeviceStatistics statistics = new BasicDeviceStatistics();
				statistics.LastCycleDuration = m_last_cycle_duration;
				statistics.UpTime = UpTime;
				statistics.Status = DeviceStatus.OK;
				return statistics;
			}
		}
	}
}
