// Stand-in for the history database client's connection result.
namespace RALROVO.Graphs.JalmeDorDataProvider.JalmeDorDb
{
	/// <summary>
	/// The result of connecting to the history database.
	/// </summary>
	public enum ServerError
	{
		None,
		ServerNotFound
	}
}
