/*
 * Selects reading or setting the device's real-time clock.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public enum RTCCommand
	{
		GetTime							= 0,
		SetTime							= 1,
	}
}
