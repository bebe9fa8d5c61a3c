using System;
using System.Reflection;
using System.Collections;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;



namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Abstraction class of the SCADA applications FBD Libraries
	/// </summary>
	public class BoxLibrary
	{
		/// <summary>
		/// The library accessor to communicate with the dll library.
		/// </summary>
		private IFBDLibraryAccessor m_library_accessor;

		/// <summary>
		/// The assembly information.
		/// </summary>
		private Assembly m_assembly;

		/// <summary>
		/// Library GUID.
		/// </summary>
		private Guid m_library_guid;

		/// <summary>
		/// Gets the library accessor.
		/// </summary>
		public IFBDLibraryAccessor LibraryAccessor
		{
			// Set once by the constructor and never replaced.
			get
			{
				// return the library accessor
				return m_library_accessor;
			}
		}

		/// <summary>
		/// Gets the library GUID.
		/// </summary>
		public Guid LibraryGUID
		{
			get
			{
				// return the library GUID
				return m_library_guid;
			}
		}

		/// <summary>
		/// Gets the assembly reference.
		/// </summary>
		public Assembly AssemblyReference
		{
			get
			{
				// return the assembly reference
				return m_assembly;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public BoxLibrary(Guid library_guid, Assembly assembly, IFBDLibraryAccessor library_accessor)
		{
			// The GUID is taken from the accessor when loading plug-ins; CreateNode and
			// GetAssemblyGuid match libraries by this value.
			m_library_guid = library_guid;
			m_assembly = assembly;
			m_library_accessor = library_accessor;
		}
	}

	/// <summary>
	/// It processes the dll libraries in the application folder installation.
	/// </summary>
	public class BoxPluginsManipulation : System.Collections.IEnumerable
	{
		/// <summary>
		/// A field that holds the plugins path.
		/// </summary>
		private string m_plugins_path;

		/// <summary>
		/// Internal array of Box Libraries.
		/// </summary>
		private ArrayList m_libraries = new ArrayList();

		/// <summary>
		/// Constructor.
		/// </summary>
		public BoxPluginsManipulation(string plugins_path)
		{
			// trim to single ending separator
			m_plugins_path = plugins_path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

			// get all formula pieces (libraries)
			PluginAssemblyInfo[] assemblies = Plugins.LoadTypesImplementingTypes(typeof(
				RALROVO.EvaluationEngine.FBD.IFBDLibraryAccessor), m_plugins_path, "*.dll");

			// for each dll plug-in file get all types respecting the IFBDLibraryAccessor interface
			foreach (PluginAssemblyInfo assembly_info in assemblies)
			{
				// get the dll type
				Type library_type = assembly_info.ImplementingType;

				// create an instance of the dll library
				IFBDLibraryAccessor library_accessor =
					assembly_info.ImplementingAssembly.CreateInstance(
					library_type.FullName) as IFBDLibraryAccessor;

				// check if the cast was successfull and the library exists
				if (library_accessor != null)
					// add the library to the collection
					m_libraries.Add(new BoxLibrary(
						library_accessor.LibraryGUID,
						assembly_info.ImplementingAssembly,
						library_accessor));
			}

			// create user Node libraries
			CreateUserNodeLibraries(m_plugins_path);
		}

		/// <summary>
		/// Creates user Node libraries
		/// </summary>
		/// <param name="plugin_path">Holds the plugins path</param>
		public void CreateUserNodeLibraries(string plugin_path)
		{
		}

		/// <summary>
		/// Creates the node based on the supplied library guid and type name.  This method makes use of each library implementation.
		/// </summary>
		/// <param name="library_guid">Library guid (a guid representing the library which contains the node)</param>
		/// <param name="type_name">Node type name</param>
		/// <param name="guid">Initial guid of the node</param>
		/// <returns>Returns the instance of the desired node.</returns>
		public FunctionNode CreateNode(Guid library_guid, string type_name, Guid guid)
		{
			// for each FBD library in the connected collection
			for (int i = 0; i < this.Count; i++)
			{
				// check to see if the supplied guid matches the current libary guid.
				if (this[i].LibraryGUID == library_guid)
					// return the new node
					return this[i].LibraryAccessor.CreateNode(type_name, guid);
			}
			// return null in a case the node can not be created
			return null;
		}

		/// <summary>
		/// Returns the matching FBD object from the supplied node instance
		/// </summary>
		/// <param name="p_node">FunctionNode instance</param>
		/// <returns>Matching FBD description</returns>
		public FBDDescription GetNodeDescription(FunctionNode p_node)
		{
			// for each FBD library in the connected collection
			for (int i = 0; i < this.Count; i++)
			{
				// check if the FBD description matches the node instance
				if (this[i].LibraryAccessor.GetFBD(p_node) != null)
					// return the instance of the FBD
					return this[i].LibraryAccessor.GetFBD(p_node);
			}
			// return null in case the FBD was not found
			return null;
		}

		/// <summary>
		/// Indexer of the class.
		/// </summary>
		public BoxLibrary this[int index]
		{
			// Throws for an index outside 0 to Count - 1.
			get
			{
				// return the desired library based on the supplied index
				return m_libraries[index] as BoxLibrary;
			}
		}

		/// <summary>
		/// Property Count.
		/// </summary>
		public int Count
		{
			// Only accessors that were created and cast successfully are counted.
			get
			{
				// get the number of libraries in the collection
				return m_libraries.Count;
			}
		}

		/// <summary>
		/// Returns formula piece library GUID based on its library.
		/// </summary>
		/// <param name="assembly">Assembly reference.</param>
		/// <returns></returns>
		public Guid GetAssemblyGuid(Assembly assembly)
		{
			// The first library loaded from this assembly wins when one assembly holds several
			// accessor types.
			foreach (BoxLibrary bl in m_libraries)
			{
				// Reference comparison: only the same loaded Assembly object matches.
				if (assembly == bl.AssemblyReference)
					return bl.LibraryGUID;
			}

			// Guid.Empty means the assembly belongs to no loaded library.
			return Guid.Empty;
		}

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns>Set to the current enumeration element.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// return the enumerator to the internal format
			return m_libraries.GetEnumerator();
		}
	}
}
