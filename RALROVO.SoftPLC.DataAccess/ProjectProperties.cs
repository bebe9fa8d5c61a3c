/*
 * Identifies a loaded project by GUID, save time, name and location, plus a separator character
 * and an untyped object field.
 */
using System;

namespace RALROVO.SoftPLC.DataAccess
{
	public struct ProjectProperties
	{
		public Guid						GUID;
		public DateTime					SaveTime;
		public char						DirectorySeparator;
		public string					Name;
		public string					Location;
		public object					LoadSaveLockFillJustOnRuntime;
	}
}
