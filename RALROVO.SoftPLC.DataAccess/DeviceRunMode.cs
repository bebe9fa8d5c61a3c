/*
 * Run modes as bit flags; Stopped is zero, so HasFlag(Stopped) is true for every value.
 */
using System;

namespace RALROVO.SoftPLC.DataAccess
{
	[Flags]
	public enum DeviceRunMode
	{
		Stopped							= 0,
		ShuttingDown					= 1,
		FullRun							= 2,
		EvaluationOnly					= 4,
		CommunicationOnly				= 8,
	}
}
