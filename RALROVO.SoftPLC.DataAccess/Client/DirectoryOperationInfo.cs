/*
 * Parameters for creating or deleting a named directory under a remote directory.
 */
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public struct DirectoryOperationInfo
	{
		public bool						CreateDirectory;	//If FALSE delete directory
		public string					DirectoryName;
		public string					RemoteDirectory;
	}
}
