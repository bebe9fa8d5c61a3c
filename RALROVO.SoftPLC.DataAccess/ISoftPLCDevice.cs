/*
 * Groups a device's three facets: configuration and control, variable storage, and runtime
 * statistics, each exposed as a read-only property.
 */
using RALROVO.SoftPLC.DataAccess.RemoteAccess;

namespace RALROVO.SoftPLC.DataAccess
{
	public interface ISoftPLCDevice
	{
		ISoftPLCDeviceConfiguration			SoftPLCDeviceConfiguration { get; }
		ISoftPLCDataStorage				SoftPLCDataStorage { get; }
		ISoftPLCStatistics					SoftPLCStatistics { get; }
	}
}
