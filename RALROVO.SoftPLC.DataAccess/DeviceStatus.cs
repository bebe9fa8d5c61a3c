/*
 * Device health codes: Unknown is zero, OK one, and load and compile failures two and three.
 */
using System;

namespace RALROVO.SoftPLC.DataAccess
{
	[Flags]
	public enum DeviceStatus
	{
		Unknown							= 0,
		OK								= 1,
		CannotLoadData					= 2,
		CannotCompileData				= 3,
	}
}
