// Stand-in for the history providers' kind of history value.
namespace RALROVO.Graphs.JalmeDorDataProvider.Temp
{
	/// <summary>
	/// Analog values are numbers, digital values are state texts.
	/// </summary>
	public enum HistoryValueType
	{
		Analog,
		Digital
	}
}
