/*
 * Filters for listing variables: all, used, OPC or alarm variables.
 */
namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	public enum VariableSelection
	{
		All								= 0,
		Used							= 1,
		OPC								= 2,
		Alarms							= 3,
	}
}
