/*
 * Holds one plugin library record: its GUID, the assembly it came from and the accessor object
 * made from it. All three are fixed at construction and exposed read-only.
 */
using System;
using System.Reflection;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;

namespace RALROVO.EvaluationEngine.FBD
{
	public class BoxLibrary
	{
		#region private data fields
		private IFBDLibraryAccessor m_library_accessor;
		private System.Reflection.Assembly m_assembly;
		private Guid m_library_guid;
		#endregion

		#region public properties
		public IFBDLibraryAccessor LibraryAccessor {get{return m_library_accessor;}}
		public Guid LibraryGUID {get{return m_library_guid;}}
		public Assembly AssemblyReference {get{return m_assembly;}}
		#endregion

		#region public construction
		/// <summary>
		/// Stores the arguments as given, and none of them is checked for null here.
		/// </summary>
		public BoxLibrary(Guid library_guid,Assembly assembly,IFBDLibraryAccessor library_accessor)
		{
			m_library_guid = library_guid;
			m_assembly = assembly;
			m_library_accessor = library_accessor;
		}
		#endregion
	}
}
