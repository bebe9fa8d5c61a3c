using System;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Type tag of the alarm state variables (a 64-bit bit field); the value itself is kept as Int64.
	/// </summary>
	public struct AlarmState
	{
	}
}
