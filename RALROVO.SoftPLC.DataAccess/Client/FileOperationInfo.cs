/*
 * Describes one file transfer: name, size, local and remote directories, last write time, and the
 * last exception raised.
 */
using System;
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public struct FileOperationInfo
	{
		public string					FileName;
		public long						FileSize;
		public string					LocalDirectory;
		public string					RemoteDirectory;
		public DateTime					LastWriteTime;

		public Exception				LastException;
	}
}
