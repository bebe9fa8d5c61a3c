using System;
using System.Collections;
using System.IO;
using System.Reflection;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;

namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// zawiera plugin do CanvasManipulation służący do zarządzania bibliotekami nodesów
	/// </summary>

	public class BoxPluginsManipulation : IEnumerable
	{		
		// obsługa bibliotek nodesów,
		// dostarcza nam informację typu BoxLibrary (zawierajaca zawartosc biblioteki nodesów).		
		#region private data fields

		private string m_plugins_path;		

		// BoxLibrary information
		private ArrayList m_libraries = new System.Collections.ArrayList();	

		#endregion

		#region public construction

		// konstruktor
		// wczyta biblioteki nodesów z pluginów
		// po to by nam stworzyły nam informację o tychze
		public BoxPluginsManipulation(string plugins_path)
		{
			// Trims any trailing separators and appends exactly one, so "plugins" and "plugins/"
			// give the same path.
			m_plugins_path = plugins_path.TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;

			// zbiera interfejsy IFBDLibraryAccessor
			PluginAssemblyInfo[] list = Plugins.LoadTypesImplementingTypes(typeof(IFBDLibraryAccessor), m_plugins_path, "*.dll");
			foreach (PluginAssemblyInfo info in list)
			{
				// make instanse
				System.Type type = info.ImplementingType;
				// stwórz interfejs
				IFBDLibraryAccessor accessor = info.ImplementingAssembly.CreateInstance(type.FullName) as IFBDLibraryAccessor;

				// Types whose instance is not an IFBDLibraryAccessor are skipped silently.
				if (accessor != null)
				{				
					// stwórz informację librarce nodesów
					m_libraries.Add(new BoxLibrary(
						accessor.LibraryGUID,
						info.ImplementingAssembly,
						accessor));
				}
			}

			// tworzymy biblioteki zawierajace nodesów stworzonych przez użytkownika (user nodes)			
			CreateUserNodeLibraries(m_plugins_path);
		}		

		#endregion

		#region public manipulation	

		public void CreateUserNodeLibraries(string plugin_path)
		{
		}

		// tworzy nodesa z biblioteki o podanym guid
		public FunctionNode CreateNode(Guid library_guid, string type_name, Guid guid)
		{
			// The first library whose GUID matches wins; null means no library has that GUID.
			for(int i=0;i<Count;i++)
			{
				BoxLibrary lib=this[i]; 
				if(lib.LibraryGUID==library_guid)
					return lib.LibraryAccessor.CreateNode(type_name,guid);
			}
			// library not found
			return null;
		}

		// pobiera opis i wyglad nodesa
		public FBDDescription GetNodeDescription(FunctionNode p_node)
		{
			 // find appropriate library
			for(int i=0;i<Count;i++)
			{
				BoxLibrary lib=this[i];
				// Asks each library in load order; the first non-null description wins. GetFBD is
				// called twice for that library.
				if(lib.LibraryAccessor.GetFBD(p_node)!=null)
					return lib.LibraryAccessor.GetFBD(p_node);
			}

			// definition not found
			return null;
		}

		#endregion

		#region properties

		// properties
		public BoxLibrary this[int index]
		{
			get{return m_libraries[index] as BoxLibrary;}
		}

		// ile jest bibliotek nodesów
		public int Count
		{
			get {return m_libraries.Count;}
		}

		// pobierz guid biblioteki dla assembly
		public Guid GetAssemblyGuid(System.Reflection.Assembly assembly)
		{
			// Compares by reference; Guid.Empty means the assembly is not registered.
			foreach(BoxLibrary bl in m_libraries)
			{
				if(assembly==bl.AssemblyReference)
					return bl.LibraryGUID;
			}
			return Guid.Empty;
		}		

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_libraries.GetEnumerator();
		}

		#endregion
	}
}
