/*
 * Exposes a device's basic runtime statistics as one read-only property.
 */
namespace RALROVO.SoftPLC.DataAccess
{
	public interface ISoftPLCStatistics
	{
		BasicDeviceStatistics			BasicStatistics { get; }
	}
}
