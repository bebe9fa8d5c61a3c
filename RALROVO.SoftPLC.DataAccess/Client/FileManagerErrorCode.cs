/*
 * Result codes for file manager commands: zero means success, one an I/O error.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public enum FileManagerErrorCode
	{
		OK								= 0,
		IOError							= 1,
	}
}
