using System;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating
{
	/// <summary>
	/// Driver type specific settings.
	/// </summary>
	public interface IDriverParameters
	{
	}

	/// <summary>
	/// Data handed to the driver before its threads are started.
	/// </summary>
	public interface IDriverInitializationData
	{
	}

	/// <summary>
	/// Input arguments of the driver specific function.
	/// </summary>
	public interface ISpecialFunctionInParameters
	{
	}

	/// <summary>
	/// Output arguments of the driver specific function.
	/// </summary>
	public interface ISpecialFunctionOutParameters
	{
	}
}
