/*
 * Loads every type implementing IDriverEditor from the DLLs in a given folder and creates one
 * instance per type with its parameterless constructor. Each instance is keyed by the EditorGUID
 * it reports, so GetEditor can return the editor for a GUID, or null if none matched.
 */
using System;
using System.Collections;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Drivers
{
	/// <summary>
	/// Summary description for DriverEditorsManager.
	/// </summary>
	public class DriverEditorsManager
	{
		private class EditorInfo
		{
			public Guid GUID;
			public IDriverEditor Editor;
		}

		private Hashtable m_editors;
		private string m_dll_path;

		public DriverEditorsManager(string dll_path)
		{
			m_editors = new Hashtable();
			m_dll_path = dll_path;

			PluginAssemblyInfo [] assemblies_info = Plugins.Plugins.LoadTypesImplementingTypes(typeof(IDriverEditor), m_dll_path, "*.dll");

			foreach(PluginAssemblyInfo info in assemblies_info) 
			{
				IDriverEditor driver = Activator.CreateInstance(info.ImplementingType) as IDriverEditor;
							
				if (driver != null)
				{
					EditorInfo ei = new EditorInfo();
					ei.GUID = driver.EditorGUID;
					ei.Editor = driver;
					// A duplicate EditorGUID makes Hashtable.Add throw and aborts construction.
					m_editors.Add(ei.GUID, ei);
				}
			}
		}

		private EditorInfo GetEditorInfo(Guid driver_guid)
		{
			if (m_editors.Contains(driver_guid))
			{
				return (EditorInfo)m_editors[driver_guid];
			}
			else
			{
				return null;
			}
		}

		public IDriverEditor GetEditor(Guid driver_guid)
		{
			EditorInfo ei = GetEditorInfo(driver_guid);
			if (ei != null)
			{
				return ei.Editor;
			}
			else
			{
				return null;
			}
		}
	}
}
