/*
 * Loads every type implementing IChannelEditor from the DLLs in a given folder and creates one
 * instance of each with its parameterless constructor. Each instance is indexed by the ChannelGUID
 * it reports, so GetEditor can return the editor for a GUID, or null when none matched.
 */
using System;
using System.Collections;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
	/// <summary>
	/// Summary description for ChannelEditorsManager.
	/// </summary>
	public class ChannelEditorsManager
	{
		private class EditorInfo
		{
			public Guid GUID;
			public IChannelEditor Editor;
		}

		private Hashtable m_editors;
		private string m_dll_path;

		public ChannelEditorsManager(string dll_path)
		{
			m_editors = new Hashtable();
			m_dll_path = dll_path;

			PluginAssemblyInfo [] assemblies_info = Plugins.Plugins.LoadTypesImplementingTypes(typeof(IChannelEditor), m_dll_path, "*.dll");

			foreach(PluginAssemblyInfo info in assemblies_info) 
			{
				IChannelEditor channel = Activator.CreateInstance(info.ImplementingType) as IChannelEditor;
							
				if (channel != null)
				{
					EditorInfo ei = new EditorInfo();
					ei.GUID = channel.ChannelGUID;
					ei.Editor = channel;
					// Hashtable.Add throws when a second editor reports the same GUID, which
					// aborts the constructor.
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

		public IChannelEditor GetEditor(Guid driver_guid)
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
