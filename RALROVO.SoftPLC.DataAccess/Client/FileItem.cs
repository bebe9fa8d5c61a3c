/*
 * One directory listing entry, typed as directory or file, with its name, size and timestamp.
 */
using System;
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public struct FileItem
	{
		public FileItemType				ItemType;
		public string					Name;
		public long						Size;
		public DateTime					Date;
	}

	public enum FileItemType
	{
		Directory						= 0,
		File							= 1,
	}
}
