// Stand-in for the history providers' result: the histories of the requested data points.
using System;
using System.Collections;
using System.Collections.Generic;

namespace RALROVO.Graphs.JalmeDorDataProvider.Temp
{
	/// <summary>
	/// The history of each data point by the point's id: a VariableHistory&lt;double&gt; for analog
	/// points, a VariableHistory&lt;string&gt; for digital ones.
	/// </summary>
	public class ResultClass : Dictionary<Guid, IDictionary>
	{
	}
}
