// Stand-in for the history providers' history of one variable.
using System;
using System.Collections.Generic;

namespace RALROVO.Graphs.JalmeDorDataProvider.Temp
{
	/// <summary>
	/// The values of one data point by their UTC time.
	/// </summary>
	public class VariableHistory<T> : Dictionary<DateTime, T>
	{
	}
}
