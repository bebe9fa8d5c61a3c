/*
 * Lists the file manager operations; None is zero, so a default-initialized command selects no
 * operation.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public enum FileManagerCommandType
	{
		None							= 0,
		GetLogicalDrives				= 1,
		GetEnvironment					= 2,
		GetDirectory					= 3,
		SendFile						= 4,
		GetFile							= 5,
		DeleteFile						= 6,
		DirectoryOperation				= 7,
	}
}
