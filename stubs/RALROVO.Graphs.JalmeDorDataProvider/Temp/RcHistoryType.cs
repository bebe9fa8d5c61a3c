// Stand-in for the history providers' kind of history.
namespace RALROVO.Graphs.JalmeDorDataProvider.Temp
{
	/// <summary>
	/// Which history of a data point is read; the stand-in keeps only the logged values.
	/// </summary>
	public enum RcHistoryType
	{
		LogHistory
	}
}
