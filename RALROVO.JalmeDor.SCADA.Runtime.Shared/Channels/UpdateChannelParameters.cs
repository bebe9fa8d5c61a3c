using System;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
	/// <summary>
	/// Settings for opening the communication channel (serial port, address...), provided by the channel plugin.
	/// </summary>
	public interface IUpdateChannelOpenParameters
	{
	}

	/// <summary>
	/// Settings of the channel opening types, provided by the editor plugin.
	/// </summary>
	public interface IUpdateChannelSetParameters
	{
	}
}
